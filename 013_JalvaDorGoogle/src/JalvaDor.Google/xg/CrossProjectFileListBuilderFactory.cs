/*
 * Offers a file list builder only for Move operations whose source project the Google connection
 * service accepts as valid, and otherwise declines. For a supported request it writes an
 * annotation into the caller's parameters, then hands back the default uniform copy-or-move
 * builder from the bulk operations service. Priority is fixed at 0.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Google.Contracts.Connection;

[Export(typeof(IUniformCopyOrMoveFileListBuilderFactory))]
internal sealed class
    CrossProjectFileListBuilderFactory : IUniformCopyOrMoveFileListBuilderFactory
{
    [Import]
    private Lazy<IFileBulkOperationsService> bulkOperationsService;
    [Import]
    private IGoogleConnectionService connectionService;
    public int Priority
    {
        get
        {
            return 0;
        }
    }

    public bool TryGetBuilder(UniformBulkCopyOrMoveParameters parameters,
        out IUniformCopyOrMoveFileListBuilder builder)
    {
        // On every false return the out builder stays null.
        builder = null;

        if (!AreParametersSupported(parameters))
        {
            return false;
        }
        // The entry's value is null, so only the key's presence is recorded. It is written into
        // the shared parameters before the default builder is created from them.
        parameters.Annotations[ResourceStrings.ml(-421969432)] = null;
        builder = bulkOperationsService.Value.GetDefaultUniformCopyOrMoveFileListBuilder(parameters);

        return true;
    }

    public bool AreParametersSupported(
        UniformBulkCopyOrMoveParameters parameters)
    {
        if (parameters == null ||
            parameters.OperationType !=
            UniformBulkOperationType.Move)
        {
            return false;
        }

        return connectionService.IsProjectValid(parameters.SourceProject);
    }
}
