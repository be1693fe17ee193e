// Added: the lost half of RenameFileListBuilderFactory's context (src/Work/Google/Google/RenameFileListBuilderFactory.cs):
// the task its AsyncRenameFileListBuilder runs, BulkRenameService's rename list, with the builder's confirmations.
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.BulkOperations;

internal sealed partial class RenameFileListBuilderFactory
{
    private sealed partial class RenameBuilderContext
    {
        public Task<FileBulkOperationParameters> wo(CancellationToken cancellationToken) =>
            builderFactoryHelper.BuildRenameParametersAsync(parameters, confirmationHandler ?? builder.InvokeConfirmationRequired, cancellationToken);
    }
}
