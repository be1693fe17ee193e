// Added: the factory the program has no copy of for FileDeleteOperationAgent (deletes a local file or folder):
// an IFileOperationAgentFactory, as the providers use to hand out their agents.
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.Operations;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class FileDeleteOperationAgentFactory : IFileOperationAgentFactory
{
    [Import]
    private IComponentCompositionService _componentCompositionService;

    [Import]
    private ILocalFileSystemService _localFileSystemService;

    public int Priority => 0;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
    {
        agent = null;
        if (!AreParametersSupported(parameters))
            return false;
        var deleteAgent = new FileDeleteOperationAgent();
        _componentCompositionService.SatisfyImportsOnce(deleteAgent);
        deleteAgent.Parameters = parameters;
        agent = deleteAgent;
        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters) =>
        parameters != null && parameters.OperationType == FileOperationType.Delete && _localFileSystemService.IsProjectValid(parameters.SourceLocation.Project);
}
