// Added: the factory the program has no copy of for FileCopyAgent (copies a file of any storage to the local disk):
// an IFileOperationAgentFactory handing out an AsyncFileOperationAgent, as the providers do for their own agents.
// Its priority comes after theirs, so that a provider's own copy agent is taken first.
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.Operations;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class FileCopyAgentFactory : IFileOperationAgentFactory
{
    [Import]
    private IComponentCompositionService _componentCompositionService;

    [Import]
    private ILocalFileSystemService _localFileSystemService;

    public int Priority => 1;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
    {
        agent = null;
        if (!AreParametersSupported(parameters))
            return false;
        var copyAgent = new FileCopyAgent();
        _componentCompositionService.SatisfyImportsOnce(copyAgent);
        agent = AsyncFileOperationAgent.Create((progress, cancellationToken) => copyAgent.ExecuteAsync(parameters, progress, cancellationToken));
        agent.Parameters = parameters;
        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters) =>
        parameters != null && parameters.OperationType == FileOperationType.Copy && _localFileSystemService.IsProjectValid(parameters.TargetLocation.Project);
}
