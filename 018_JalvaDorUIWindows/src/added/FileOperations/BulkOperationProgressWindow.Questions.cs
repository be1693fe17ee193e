// The rest of BulkOperationProgressWindow (Dialogs/BulkOperationProgressWindow.cs): the handlers its agent and
// controller events hand on to the UI thread. The running operation's questions (a file already exists, an item failed)
// open FileAlreadyExistsDialog and FileOperationErrorDialog, and their answers go back to the operation; a dialog closed
// without an answer cancels the operation.
using System.Windows;
using System.Windows.Threading;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs
{
    internal sealed partial class BulkOperationProgressWindow
    {
        /// <summary>The owner of a question: this window once shown, else the window it was opened over.</summary>
        private Window GetQuestionOwner()
        {
            return IsVisible ? this : Owner;
        }

        private void ApplyFileAlreadyExistsUIChanges(FileBulkOperationFileAlreadyExistsEventArgs e, IFileSystemNode source, IFileSystemNode target)
        {
            var model = new FileOperationState();
            model.SetOperationParameters(e.Operation);
            model.SetPrimaryNode(source);
            model.SetSecondaryNode(target);
            model.GetAnnotations().MergeWith(agent.Parameters.Annotations);
            model.SetResolution(e.Resolution);

            var dialog = new FileAlreadyExistsDialog();
            compositionService.SatisfyImportsOnce(dialog);
            dialog.SetConflictModel(model);
            dialog.Owner = GetQuestionOwner();
            FlashWindowIfNeed();
            dialog.ShowDialog();

            e.Resolution = model.GetResolution() == FileBulkOperationFileAlreadyExistsResolution.None ? FileBulkOperationFileAlreadyExistsResolution.Cancel : model.GetResolution();
        }

        private void ApplyExceptionUIChanges(FileBulkOperationErrorEventArgs e, IFileSystemNode source, IFileSystemNode target)
        {
            string message = e.Exception != null ? e.Exception.Message : null;

            if (e.IsFatal)
            {
                FlashWindowIfNeed();
                messageBoxService.Show(GetQuestionOwner(), message, Title, MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                e.Resolution = FileBulkOperationErrorResolution.Cancel;
                return;
            }

            var operation = e.Operation;
            if (operation.Mode != FileOperationMode.Single && operation.Operations != null && operation.Operations.Length > 0)
                operation = operation.Operations[0];

            var model = new FileErrorModel();
            model.SetOperationParameters(operation);
            model.SetBulkOperationType(agent.Parameters.OperationType);
            model.SetSourceNode(source);
            model.SetTargetNode(target ?? source);
            model.SetErrorMessage(message);
            model.GetAnnotations().MergeWith(agent.Parameters.Annotations);
            model.SetResolution(FileBulkOperationErrorResolution.Cancel);

            var dialog = new FileOperationErrorDialog();
            compositionService.SatisfyImportsOnce(dialog);
            dialog.SetErrorModel(model);
            dialog.Owner = GetQuestionOwner();
            FlashWindowIfNeed();
            dialog.ShowDialog();

            e.Resolution = model.GetResolution() == FileBulkOperationErrorResolution.None ? FileBulkOperationErrorResolution.Cancel : model.GetResolution();
        }

        /// <summary>The preparation of the list failed: says why, over the window this one was opened over (the stopped
        /// controller closes this one meanwhile).</summary>
        private void ApplyDiagnosticsState(FileBulkOperationPreparationStopEventArgs e)
        {
            messageBoxService.Show(Owner, e.ErrorException.Message, Title, MessageBoxUIButton.OK, MessageBoxUIImage.Error);
        }

        /// <summary>While the list is prepared, keeps the title up to date (the builder may name its operation late).</summary>
        private void OnPreparationTimerTick(DispatcherTimer timer)
        {
            if (controller == null || controller.Phase != FileBulkOperationControllerPhases.Preparation || fileBulkOperationControllerStopReason.HasValue)
            {
                timer.Stop();
                return;
            }

            UpdateTitle();
        }
    }
}
