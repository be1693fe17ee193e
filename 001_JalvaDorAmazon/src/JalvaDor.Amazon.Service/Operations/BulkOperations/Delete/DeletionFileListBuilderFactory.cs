/*
 * Hands out Amazon deletion file list builders for bulk delete requests whose project the Amazon
 * connection service accepts. Each builder is created, composed and then given its parameters, in
 * that order.
 */
using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations.Delete;

[Export(typeof(IDeletionFileListBuilderFactory))]
internal sealed class DeletionFileListBuilderFactory : IDeletionFileListBuilderFactory
{
    [Import]
    private IComponentCompositionService _componentCompositionService;

    [Import]
    private IAmazonConnectionService _amazonConnectionService;

    public bool TryGetBuilder(JalvaDor.Contracts.Files.BulkOperations.Delete.DeletionFileListBuilderParameters parameters, out JalvaDor.Contracts.Files.BulkOperations.Delete.IDeletionFileListBuilder nextBuilder)
    {
        nextBuilder = null;

        if (!AreParametersSupported(parameters))
        {
            return false;
        }

        nextBuilder = new DeletionFileListBuilder();

        // Imports are satisfied before Parameters is assigned, so the builder already holds its
        // dependencies when it receives the parameters.
        _componentCompositionService.SatisfyImportsOnce(nextBuilder);

        nextBuilder.Parameters = parameters;

        return true;
    }

    public bool AreParametersSupported(JalvaDor.Contracts.Files.BulkOperations.Delete.DeletionFileListBuilderParameters parameters)
    {
        // Null parameters are rejected here, before Project is read.
        if (parameters is null)
        {
            return false;
        }

        return _amazonConnectionService.IsProjectValid(parameters.Project);
    }
}
