using System.ComponentModel.Composition;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class FileOperationAgentFactory : IFileOperationAgentFactory
{
    [Import]
    private IComponentCompositionService _componentCompositionService;

    [Import]
    private IAmazonConnectionService _amazonConnectionService;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
    {
        agent = null;

        if (!AreParametersSupported(parameters))
        {
            return false;
        }

        agent = new AmazonFileOperationAgent();

        _componentCompositionService.SatisfyImportsOnce(agent);

        agent.Parameters = parameters;

        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        if (parameters is null || parameters.OperationType != FileOperationType.Copy)
        {
            return false;
        }

        return _amazonConnectionService.IsProjectValid(parameters.SourceLocation.Project) && _amazonConnectionService.IsProjectValid(parameters.TargetLocation.Project);
    }

    public int Priority => 0;
}
