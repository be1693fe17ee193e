/*
 * Chooses the Amazon agent for copy, delete and create-directory operations.
 * AreParametersSupported filters by operation type and by which project the connection service
 * must accept. TryGetFileOperationAgent then picks the agent class, composes it and assigns the
 * parameters.
 */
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

        // For example, a copy from a project the connection service rejects into one it accepts
        // passes this check because the target is valid. It then gets an AmazonUploadAgent because
        // the source is not valid. A copy between two accepted projects gets an
        // AmazonFileOperationAgent.
        if (!AreParametersSupported(parameters))
        {
            return false;
        }

        // Deletion and directory creation have their own agents, which no other factory hands out.
        if (parameters.OperationType == FileOperationType.Delete)
            agent = new FileOperationAgent();
        else if (parameters.OperationType == FileOperationType.CreateDirectory)
            agent = new AmazonDirectoryCreationAgent();
        else if (!_amazonConnectionService.IsProjectValid(parameters.SourceLocation.Project))
            agent = new AmazonUploadAgent();
        else
            agent = new AmazonFileOperationAgent();

        _componentCompositionService.SatisfyImportsOnce(agent);

        agent.Parameters = parameters;

        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        // Null parameters and every other operation type are refused. Because && binds tighter
        // than ||, the three type checks run only when parameters is not null.
        if (parameters is null || parameters.OperationType != FileOperationType.Copy && parameters.OperationType != FileOperationType.Delete && parameters.OperationType != FileOperationType.CreateDirectory)
        {
            return false;
        }

        if (parameters.OperationType == FileOperationType.Delete || parameters.OperationType == FileOperationType.CreateDirectory)
        {
            return _amazonConnectionService.IsProjectValid(parameters.SourceLocation.Project);
        }

        // A copy into S3: between S3 objects, or an upload from another storage.
        return _amazonConnectionService.IsProjectValid(parameters.TargetLocation.Project);
    }

    public int Priority => 0;
}
