/*
 * Provides the file operation agent for directory creation in Google projects.
 * TryGetFileOperationAgent first checks AreParametersSupported. It then builds a
 * BucketProvisioner, fills its imports, and wraps its ProvisionAsync in an async agent. That agent
 * also gets its imports filled and is handed the parameters.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Google.Contracts.Connection;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class GoogleFileOperationAgentFactory : IFileOperationAgentFactory
{
    #region IFileOperationAgentFactory Members

    public int Priority
    {
        get { return 0; }
    }

    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
    {
        agent = null;
        // On rejection, agent stays null and false is returned.
        if (!this.AreParametersSupported(parameters))
        {
            return false;
        }

        var copyAgent = new BucketProvisioner();
        // Imports are filled before the lambda below can run ProvisionAsync, so the provisioner's
        // dependencies are in place when the agent runs.
        this._componentCompositionService.SatisfyImportsOnce(copyAgent);
        agent = AsyncFileOperationAgent.Create((progress, cancellationToken) => copyAgent.ProvisionAsync(parameters, progress, cancellationToken));
        this._componentCompositionService.SatisfyImportsOnce(agent);
        agent.Parameters = parameters;

        return true;
    }

    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        // Only CreateDirectory operations are accepted, and null parameters are rejected. The
        // source project must also pass IsProjectValid.
        if (parameters == null || parameters.OperationType != FileOperationType.CreateDirectory)
        {
            return false;
        }

        return this._googleConnectionService.IsProjectValid(parameters.SourceLocation.Project);
    }

    #endregion

    #region Instance Fields

    [Import]
    private IComponentCompositionService _componentCompositionService;
    [Import]
    private IGoogleConnectionService _googleConnectionService;

    #endregion
}
