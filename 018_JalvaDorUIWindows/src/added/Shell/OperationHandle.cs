// Missing from the first commit: written from its callers (OperationRunner, OperationStatusWindow). An operation that
// runs its work in the background and tells once how it stopped: with its result, its error, or cancelled when the
// user stops it (then its cancellation callback is asked to end the work).
using System;
using System.Threading.Tasks;
using JalvaDor.Contracts.Operations;

internal sealed class OperationHandle<T> : IOperationStopNotifier
{
    private Func<T> syncWork;
    private Func<Task<T>> asyncWork;
    private Action completion;
    private EventHandler<OperationStopEventArgs> stopHandlers;
    private Task<T> task;
    private int stopped;

    public event EventHandler<OperationStopEventArgs<T>> Stopped;

    public void SetSyncWork(Func<T> value) => syncWork = value;

    public void SetAsyncWork(Func<Task<T>> value) => asyncWork = value;

    /// <summary>The callback asked to end the work when the user stops the operation.</summary>
    public void SetCompletion(Action value) => completion = value;

    public bool IsCompleted => stopped != 0;

    public void Run()
    {
        task = syncWork != null ? Task.Run(syncWork) : Task.Run(asyncWork);
        task.ContinueWith(OnWorkEnded, TaskContinuationOptions.ExecuteSynchronously);
    }

    private void OnWorkEnded(Task<T> work)
    {
        if (work.IsFaulted)
            Stop(new OperationStopEventArgs<T>(work.Exception.InnerExceptions.Count == 1 ? work.Exception.InnerException : work.Exception));
        else if (work.IsCanceled)
            Stop(new OperationStopEventArgs<T>(true));
        else
            Stop(new OperationStopEventArgs<T>(work.Result));
    }

    /// <summary>The user stops the operation: its work is asked to end, and it stops as cancelled.</summary>
    public void RaiseOperationStopped()
    {
        completion?.Invoke();
        Stop(new OperationStopEventArgs<T>(true));
    }

    public void AddOperationStopHandler(EventHandler<OperationStopEventArgs> handler) => stopHandlers += handler;

    public void RemoveOperationStopHandler(EventHandler<OperationStopEventArgs> handler) => stopHandlers -= handler;

    private void Stop(OperationStopEventArgs<T> e)
    {
        if (System.Threading.Interlocked.Exchange(ref stopped, 1) != 0)
            return;
        Stopped?.Invoke(this, e);
        stopHandlers?.Invoke(this, e);
    }
}

internal sealed partial class OperationRunner<TResult>
{
    /// <summary>A runner runs the one operation it was given: it takes no other.</summary>
    void IOperationService.ShowOperationUI<T>(OperationParameters<T> parameters)
    {
        throw new InvalidOperationException();
    }
}
