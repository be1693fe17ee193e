/*
 * Exports through MEF a factory that accepts only copy operations whose target project the FTP
 * connection service accepts. For such operations it builds a new agent, satisfies its imports,
 * sets its parameters and returns it wrapped in RetryingFileOperationAgent.
 */
using System.ComponentModel.Composition;
using Rebex.Net;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;

[System.ComponentModel.Composition.Export(typeof(JalvaDor.Contracts.Files.Operations.IFileOperationAgentFactory))]
sealed class FileOperationAgentFactory2 : JalvaDor.Contracts.Files.Operations.IFileOperationAgentFactory
{
	[System.ComponentModel.Composition.Import]
	IComponentCompositionService CompositionService;

	[System.ComponentModel.Composition.Import]
	private IFtpConnectionService ConnectionService;

	public int Priority => 0;

	public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
	{
		agent = null;

		if (!AreParametersSupported(parameters))
			return false;

		// construct a new agent
		agent = new FileOperationAgent();
		// Imports are satisfied before the parameters are set and before wrapping, so the wrapper
		// receives a fully composed backend.
		CompositionService.SatisfyImportsOnce(agent);

		agent.Parameters = parameters;

		// Callers only ever hold the wrapper, which restarts the backend after connection
		// failures.
		agent = new RetryingFileOperationAgent(agent);

		return true;
	}

	public bool AreParametersSupported(FileOperationParameters parameters)
	{
		// Null parameters and all non-copy operations are rejected before the connection service
		// is consulted.
		if (parameters == null || parameters.OperationType != FileOperationType.Copy)
			return false;

		// is the target Ftp server?
		return ConnectionService.IsProjectValid(parameters.TargetLocation.Project);
	}
}
