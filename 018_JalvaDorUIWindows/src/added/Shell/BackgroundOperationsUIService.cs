// Missing from the first commit: IBackgroundOperationsUIService, imported by ShellWindow and exported by none.
// While the shell is idle it shows the running background operations (the bulk file operations register themselves
// while they run) in the operations area of the main window, with a button that cancels them; when the main
// window closes while some run, it asks whether to cancel them and exit.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Shell;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace App.Shell
{
    [Export(typeof(IBackgroundOperationsUIService))]
    internal sealed class BackgroundOperationsUIService : IBackgroundOperationsUIService, IPartImportsSatisfiedNotification
    {
        [Import]
        private IBackgroundOperationsService backgroundOperationsService = null;

        [Import]
        private IMessageBoxService messageBoxService = null;

        [Import]
        private IShellService shellService = null;

        private TextBlock operationsText;

        public void OnImportsSatisfied()
        {
            shellService.Idle += OnIdle;
        }

        private IBackgroundOperation[] GetRunningOperations() => Array.FindAll(backgroundOperationsService.Operations, operation => operation.IsRunning);

        /// <summary>Shows how many operations run in the main window's operations area.</summary>
        private void OnIdle(object sender, EventArgs e)
        {
            var window = Application.Current?.MainWindow as ShellWindow;
            if (window == null)
                return;

            if (operationsText == null)
            {
                operationsText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 2, 6, 2) };
                var cancel = new Button { Content = "Cancel all", Padding = new Thickness(6, 0, 6, 0), Margin = new Thickness(0, 2, 6, 2) };
                cancel.Click += (s, a) => Array.ForEach(GetRunningOperations(), operation => operation.Cancel());
                var panel = new DockPanel();
                DockPanel.SetDock(cancel, Dock.Right);
                panel.Children.Add(cancel);
                panel.Children.Add(operationsText);
                window.operationsGrid.Children.Add(panel);
            }

            int running = GetRunningOperations().Length;
            operationsText.Text = running == 0 ? string.Empty : string.Format("{0} operation(s) running", running);
            ((UIElement)operationsText.Parent).Visibility = running == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        public void ShowExitAndCancelAllOperationsUI(out bool exitWasCancelled)
        {
            exitWasCancelled = false;
            IBackgroundOperation[] running = GetRunningOperations();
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
