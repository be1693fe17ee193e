/*
 * Supplies a copy agent only when the parameters pass AreParametersSupported, choosing the agent
 * class by whether source and target share a project.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Contracts.Projects;

[Export(typeof(IFileOperationAgentFactory))]
sealed class FileOperationAgentFactory : IFileOperationAgentFactory
{
    [Import]
    IComponentCompositionService m_CompositionService = null!;

    [Import]
    IGoogleConnectionService m_ConnectionService = null!;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent? agent)
    {
        agent = null;

        if (!AreParametersSupported(parameters))
            return false;

        if (parameters.SourceLocation.Project.Equals(parameters.TargetLocation.Project))
            agent = new FileOperationAgent2();
        else
            agent = new FileOperationAgent();

        // The agent is created with new, so its imports are filled here before it is returned.
        m_CompositionService.SatisfyImportsOnce(agent);
        agent.Parameters = parameters;

        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        // Null parameters, non-Copy operations or an invalid target project give false; the source
        // project is not checked.
        if (parameters == null)
            return false;

        if (parameters.OperationType != FileOperationType.Copy)
            return false;

        return m_ConnectionService.IsProjectValid(parameters.TargetLocation.Project);
    }

    public int Priority => 10;
}
