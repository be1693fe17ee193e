/*
 * Supplies asynchronous agents for delete operations on Google projects. After
 * AreParametersSupported passes, TryGetFileOperationAgent builds an executor and lets MEF fill its
 * imports. It then wraps the executor's ExecuteAsync in an agent, fills the agent's imports too
 * and attaches the parameters.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Google.Contracts.Connection;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class OperationAgentFactory : IFileOperationAgentFactory
{
  [Import]
  private IComponentCompositionService _compositionService;

  [Import]
  private IGoogleConnectionService _connectionService;

  public int Priority
  {
    get
    {
      return 0;
    }
  }

  public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
  {
    agent = null;

    if (!AreParametersSupported(parameters))
      return false;

    var provider = new FileOperationExecutor();
    _compositionService.SatisfyImportsOnce(provider);

    // The lambda captures the executor and parameters, so deletion runs only when the agent
    // invokes it with its own progress and cancellation token.
    agent = AsyncFileOperationAgent.Create((progress, cancellationToken) => provider.ExecuteAsync(parameters, progress, cancellationToken));
    _compositionService.SatisfyImportsOnce(agent);
    agent.Parameters = parameters;

    return true;
  }

  public bool AreParametersSupported(FileOperationParameters parameters)
  {
    // Checking null first keeps SourceLocation from being read on a null argument, and every
    // operation type other than Delete is declined.
    if (parameters == null || parameters.OperationType != FileOperationType.Delete)
      return false;

    return _connectionService.IsProjectValid(parameters.SourceLocation.Project);
  }
}
