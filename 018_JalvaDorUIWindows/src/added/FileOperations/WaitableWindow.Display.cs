// The rest of WaitableWindow (WaitableWindow.cs) that DialogDisplay needs: the handler run on the UI
// thread when the window's wait delay elapses (its DispatchState.Handler, which nothing set).
using System;

internal abstract partial class WaitableWindow
{
    private EventHandler delayElapsedHandler;

    /// <summary>Sets what runs on the UI thread when the wait delay elapses (or is cut short by a question of the operation).</summary>
    public void SetDelayElapsedHandler(EventHandler handler)
    {
        delayElapsedHandler = handler;
    }
}
