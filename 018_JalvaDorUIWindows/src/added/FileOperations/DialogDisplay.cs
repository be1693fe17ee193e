// Missing from the first commit: written from its callers (RenameCommand, CreateDirectoryOperation and the file operation
// dialogs), which hand it a bulk progress window before they start the operation. The window is shown modal without
// blocking the caller: at once, or, where a delay is allowed, only when the operation still runs after the window's wait
// delay; an operation that ends first closes the waiting window unseen (WaitableWindow.RequestStop). The show is queued
// first (Send), so that a question the operation asks meanwhile opens over the shown window.
using System;
using System.Windows;
using System.Windows.Threading;

internal static class DialogDisplay
{
    public static void Show(Window window, bool delayAllowed)
    {
        var closed = false;
        window.Closed += (sender, e) => closed = true;

        Action show = () =>
        {
            if (!closed && !window.IsVisible)
                window.ShowDialog();
        };

        var waitable = window as WaitableWindow;
        if (waitable != null && window is IInitializable)
        {
            if (delayAllowed)
                waitable.SetDelayElapsedHandler((sender, e) => window.Dispatcher.BeginInvoke(show, DispatcherPriority.Send));
            ((IInitializable)window).Initialize();
            if (delayAllowed)
                return;
        }

        window.Dispatcher.BeginInvoke(show, DispatcherPriority.Send);
    }
}
