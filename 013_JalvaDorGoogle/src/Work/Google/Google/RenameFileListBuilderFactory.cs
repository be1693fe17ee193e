/*
 * Builds rename file-list builders for projects that the Google connection service accepts.
 * TryGetBuilder returns false and a null builder when the parameters are null or the project is
 * invalid. Otherwise it prepares a context holding the parameters and a composed
 * BulkRenameService, and creates an AsyncRenameFileListBuilder from that context. It then
 * satisfies the builder's imports and assigns the parameters before returning it.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Contracts.Files.BulkOperations;

[Export(typeof(IRenameFileListBuilderFactory))]
internal sealed partial class RenameFileListBuilderFactory : IRenameFileListBuilderFactory
{
    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private IGoogleConnectionService connectionService;

    public bool TryGetBuilder(RenameFileListBuilderParameters parameters, out IRenameFileListBuilder builder)
    {
        var context = new RenameBuilderContext();
        context.parameters = parameters;

        // The out parameter is assigned null first, so it already has a value on the early false
        // return.
        builder = null;

        if (!AreParametersSupported(context.parameters)) return false;

        context.builderFactoryHelper = new BulkRenameService();

        compositionService.SatisfyImportsOnce(context.builderFactoryHelper);

        context.builder = null;

        AsyncRenameFileListBuilder asyncBuilder = new AsyncRenameFileListBuilder(context.wo);

        context.builder = asyncBuilder;

        builder = asyncBuilder;

        compositionService.SatisfyImportsOnce(builder);
        builder.Parameters = context.parameters;

        return true;
    }

    public bool AreParametersSupported(RenameFileListBuilderParameters parameters)
    {
        if (parameters == null) return false;
        return connectionService.IsProjectValid(parameters.Project);
    }

    private sealed partial class RenameBuilderContext
    {
        public BulkRenameService builderFactoryHelper;

        public RenameFileListBuilderParameters parameters;

        public AsyncRenameFileListBuilder builder;

        public Action<RenameFileListBuilderConfirmationEventArgs> confirmationHandler;
    }
}
