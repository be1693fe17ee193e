/*
 * Builds copy agents for file operations. A request qualifies only if it is a copy and the Azure
 * connection service accepts its target project. A target service name equal to
 * StringLookup.GetString(988786369) gets a FileCopier, and any other name gets a BlobFileCopier2.
 * The chosen copier's CopyFileAsync is wrapped in an asynchronous agent, and the composition
 * service fills the imports of both the copier and the agent.
 */
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using System;
using System.ComponentModel.Composition;
using System.Threading;

[Export(typeof(IFileOperationAgentFactory))]
sealed class FileOperationAgentFactory : IFileOperationAgentFactory
{
    public int Priority => 10;

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
    {
        agent = null;

        if (!AreParametersSupported(parameters))
            return false;

        // Both branches build the agent the same way; only the copier type differs.
        if (parameters.TargetLocation.ServiceName == StringLookup.GetString(988786369))
        {
            var executor = new FileCopier();
            World.SatisfyImportsOnce(executor);

            // The lambda captures parameters and the copier, so no copying starts until the agent
            // calls it.
            agent = AsyncFileOperationAgent.Create((IProgress<FileOperationProgress> progressOutput, CancellationToken ct) => executor.CopyFileAsync(parameters, progressOutput, ct));
        }
        else
        {
            var executor = new BlobFileCopier2();
            World.SatisfyImportsOnce(executor);

            agent = AsyncFileOperationAgent.Create((IProgress<FileOperationProgress> progressOutput, CancellationToken ct) => executor.CopyFileAsync(parameters, progressOutput, ct));
        }

        // Imports are satisfied on the agent itself as well, before Parameters is assigned.
        World.SatisfyImportsOnce(agent);
        agent.Parameters = parameters;

        return true;
    }

    [Import]
    IComponentCompositionService World;

    [Import]
    IAzureConnectionService ConnectionService;

    /// <summary>
    /// Null parameters or a non-copy operation are rejected before the connection service is
    /// consulted.
    /// </summary>
    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        if (parameters == null || parameters.OperationType != FileOperationType.Copy)
            return false;

        return ConnectionService.IsProjectValid(parameters.TargetLocation.Project);
    }
}
