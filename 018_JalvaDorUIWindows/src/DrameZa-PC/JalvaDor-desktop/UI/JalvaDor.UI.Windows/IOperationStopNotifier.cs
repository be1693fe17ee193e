/// <summary>
/// Raises an operation-stopped event and lets handlers subscribe and unsubscribe from it.
/// </summary>
internal interface IOperationStopNotifier
{
    void RaiseOperationStopped();

    void AddOperationStopHandler(System.EventHandler<JalvaDor.Contracts.Operations.OperationStopEventArgs> handler);

    void RemoveOperationStopHandler(System.EventHandler<JalvaDor.Contracts.Operations.OperationStopEventArgs> handler);
}
