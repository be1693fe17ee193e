/*
 * Decides whether a file operation can run against an Azure project and, if it can, wraps the
 * matching worker in an async agent. Only directory-creation requests whose source project the
 * connection service accepts qualify. The source location's service name then chooses between
 * creating a file share and running the general Azure file operation.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Azure.Contracts.Connection;

[Export(typeof(IFileOperationAgentFactory))]
sealed class AzureFileOperationAgentFactory : IFileOperationAgentFactory
{
	#pragma warning disable 649

	[Import]
	IComponentCompositionService compositionService;

	[Import]
	IAzureConnectionService connectionService;
	#pragma warning restore 649

	public int Priority => 0;

	public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
	{
		agent = null;

		if (!AreParametersSupported(parameters))
			return false;

		if (parameters.SourceLocation?.ServiceName == StringLookup.GetString(988786369))
		{
			var shareOperation = new FileShareCreator();
			// The worker is composed before its method is captured in the lambda, so its imports
			// are filled by the time the agent runs it.
			compositionService.SatisfyImportsOnce(shareOperation);
			agent = AsyncFileOperationAgent.Create((progress, cancellationToken) => shareOperation.CreateFileShareAsync(parameters, progress, cancellationToken));
		}
		else
		{
			var directoryOperation = new AzureFileOperation();
			compositionService.SatisfyImportsOnce(directoryOperation);
			agent = AsyncFileOperationAgent.Create((progress, cancellationToken) => directoryOperation.CopyOrMoveAsync(parameters, progress, cancellationToken));
		}

		// The agent is composed as well, and Parameters is set only after that composition.
		compositionService.SatisfyImportsOnce(agent);
		agent.Parameters = parameters;

		return true;
	}

	public bool AreParametersSupported(FileOperationParameters parameters)
	{
		if (parameters is null)
			return false;

		if (parameters.OperationType != FileOperationType.CreateDirectory)
			return false;

		return connectionService.IsProjectValid(parameters.SourceLocation.Project);
	}
}
