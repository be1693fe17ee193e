/*
 * Finishes startup when the main window first renders its content and announces that the shell is
 * ready.
 */
namespace App.Shell
{
    internal sealed partial class ShellHost : JalvaDor.Contracts.Shell.IShellService, JalvaDor.Contracts.Shell.Menu.IMainMenuItemsProvider, System.IDisposable
    {
        private void OnFirstContentRendered(object sender, System.EventArgs e)
        {
            // Unsubscribes first so this runs only once. It then logs the startup time in whole
            // milliseconds, marks the shell ready, and raises InitializedAndReady through a local
            // copy of the handler.
            this.GetMainWindow().ContentRendered -= this.OnFirstContentRendered;
            System.Diagnostics.Trace.TraceInformation(ResourceStrings.GetString(1711095354), ((long)(this.chassisService.ElapsedLifetime.TotalMilliseconds)));
            this.SetInitializedAndReady(true);
            this.SetWaitCursor();
            System.EventHandler handler = this.InitializedAndReady;
            if ((handler != null))
            {
                handler(this, System.EventArgs.Empty);
            }
        }
    }
}
