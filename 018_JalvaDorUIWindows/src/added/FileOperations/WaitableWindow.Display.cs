// The rest of WaitableWindow (i18n/.../15dd66fa6666ec029a1f49e9.cs) that DialogDisplay needs: the handler run on the UI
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
