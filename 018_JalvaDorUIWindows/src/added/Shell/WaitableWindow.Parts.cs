// The rest of WaitableWindow (WaitableWindow.cs): the close that waits out the window's minimum
// duration, and the handler run on the UI thread when the wait delay elapses.
using System;
using System.Threading.Tasks;

internal abstract partial class WaitableWindow
{
    private sealed partial class CompletionContext
    {
        /// <summary>Closes the window with the result once the minimum duration has passed.</summary>
        public void Finish(Task task)
        {
            Owner.CloseWithResult(Result);
        }
    }

    private sealed partial class DispatchState
    {
        /// <summary>Runs the delay's handler on the UI thread and marks the dispatch done.</summary>
        public void Run()
        {
            Handler?.Invoke(Owner, EventArgs.Empty);
            Completed = true;
        }
    }
}
