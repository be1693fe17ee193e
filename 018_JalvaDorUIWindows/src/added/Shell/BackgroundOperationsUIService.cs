// Missing from the first commit: IBackgroundOperationsUIService, imported by ShellWindow and exported by none.
// When the main window closes while background operations run, it asks whether to cancel them and exit.
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace App.Shell
{
    [Export(typeof(IBackgroundOperationsUIService))]
    internal sealed class BackgroundOperationsUIService : IBackgroundOperationsUIService
    {
        [Import]
        private IBackgroundOperationsService backgroundOperationsService = null;

        [Import]
        private IMessageBoxService messageBoxService = null;

        public void ShowExitAndCancelAllOperationsUI(out bool exitWasCancelled)
        {
            exitWasCancelled = false;
            IBackgroundOperation[] running = System.Array.FindAll(backgroundOperationsService.Operations, operation => operation.IsRunning);
            if (running.Length == 0)
                return;

            MessageBoxUIResult answer = messageBoxService.Show(
                string.Format("{0} operation(s) still running. Cancel them and exit?", running.Length),
                "JalvaDor", MessageBoxUIButton.YesNo, MessageBoxUIImage.Warning);
            if (answer != MessageBoxUIResult.Yes)
            {
                exitWasCancelled = true;
                return;
            }

            foreach (IBackgroundOperation operation in running)
                operation.Cancel();
        }
    }
}
