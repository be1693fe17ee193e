/*
 * Supplies file operation agents only for create-directory and delete requests on projects the
 * local file system service accepts, choosing a delete-specific agent or a general one, letting
 * the composition service fill its imports, then giving it the parameters.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.Operations;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class FileOperationAgentFactory2 : IFileOperationAgentFactory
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
        {
            return false;
        }

        agent = parameters.OperationType == FileOperationType.Delete ? new FileDeleteOperationAgent() : (IFileOperationAgent)new FileOperationAgent();

        // Imports are filled before Parameters is assigned, so the agent is already composed when
        // it receives them.
        _componentCompositionService.SatisfyImportsOnce(agent);

        agent.Parameters = parameters;

        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        // Null parameters or any other operation type are rejected before SourceLocation is read.
        if (parameters == null || parameters.OperationType != FileOperationType.CreateDirectory && parameters.OperationType != FileOperationType.Delete)
        {
            return false;
        }

        return _localFileSystemService.IsProjectValid(parameters.SourceLocation.Project);
    }
}
