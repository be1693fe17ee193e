/*
 * Shows the four file-operation dialogs (copy or move, rename, delete and create directory) as
 * modal windows. Each public method hands its work to the shell service's Invoke. Inside that call
 * it builds the matching dialog from the caller's parameters and makes the caller's owner the WPF
 * owner window. It then fills the dialog's imports through the composition service and blocks in
 * ShowDialog until the dialog closes. The imported fields are set by composition, so the methods
 * rely on this part having been composed first.
 */
using System.ComponentModel.Composition;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;
using JalvaDor.Windows.Contracts.UI.MessageBox;

using Window = System.Windows.Window;

namespace App.Shell
{
    [Export(typeof(IFileOperationsUIControlService))]
    internal sealed class FileOperationsUIControl : IFileOperationsUIControlService
    {
        [Import]
        private IComponentCompositionService compositionService = null;

        [Import]
        private IMessageBoxService messageBoxService = null;

        [Import]
        private IShellService shellService = null;

        public void ShowCopyOrMoveUI(CopyOrMoveUIParameters parameters)
        {
            shellService.Invoke(() =>
            {
                var dialog = new Dialogs.FileOperations.CopyOrMoveUIDialog(parameters);

                // The cast throws InvalidCastException when Owner is any object other than a WPF
                // Window. A null Owner passes the cast and leaves the dialog without an owner.
                dialog.Owner = (Window)parameters.Owner;

                // Imports are filled after construction, so the dialog's constructor cannot use
                // them. They are ready before ShowDialog runs.
                compositionService.SatisfyImportsOnce(dialog);

                // ShowDialog blocks inside the Invoke callback until the user closes the dialog.
                dialog.ShowDialog();
            });
        }

        public void ShowRenameUI(RenameUIParameters parameters)
        {
            shellService.Invoke(() =>
            {
                var dialog = new Dialogs.FileOperations.RenameUIDialog(parameters);

                dialog.Owner = (Window)parameters.Owner;

                compositionService.SatisfyImportsOnce(dialog);

                dialog.ShowDialog();
            });
        }

        public void ShowDeleteUI(DeleteUIParameters parameters)
        {
            shellService.Invoke(() =>
            {
                var dialog = new Dialogs.FileOperations.DeleteUIDialog(parameters);

                dialog.Owner = (Window)parameters.Owner;

                compositionService.SatisfyImportsOnce(dialog);

                dialog.ShowDialog();
            });
        }

        public void ShowCreateDirectoryUI(CreateDirectoryUIParameters parameters)
        {
            shellService.Invoke(() =>
            {
                var dialog = new Dialogs.FileOperations.CreateDirectoryUIDialog(parameters);

                dialog.Owner = (Window)parameters.Owner;

                compositionService.SatisfyImportsOnce(dialog);

                dialog.ShowDialog();
            });
        }
    }
}
