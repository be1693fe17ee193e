/*
 * Opens the queue dialogs modally through the shell. Each method creates a new dialog, lets the
 * composition service fill its imports, hands it the caller's parameters, then passes it to
 * ShowModalDialog. The dialog result is discarded, so callers are not told whether the user
 * confirmed or cancelled.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Queues.UI.Operations;
using JalvaDor.Contracts.Shell;
using System.ComponentModel.Composition;
using Dialogs;

namespace App.Shell
{
    [Export(typeof(IQueueOperationsUIControlService))]
    internal sealed class QueueOperationsUIControl : IQueueOperationsUIControlService
    {
        #region Dependencies

        [Import]
        private IComponentCompositionService ComponentCompositionService { get; set; }

        [Import]
        private IShellService ShellService { get; set; }

        #endregion

        #region IQueueOperationsUIControlService

        public void ShowCreateQueueUI(CreateQueueUIParameters parameters)
        {
            var createQueue = new CreateQueueDialog();
            // Imports are filled before SetParameters so that parameter handling can use the
            // dialog's injected services.
            this.ComponentCompositionService.SatisfyImportsOnce(createQueue);

            createQueue.SetParameters(parameters);
            // ShowModalDialog blocks until the dialog closes, so this method returns only after
            // the user is done.
            this.ShellService.ShowModalDialog(new ShowDialogParameters { Dialog = createQueue });
        }

        public void ShowCreateMessageUI(CreateMessageUIParameters parameters)
        {
            var createMessage = new MessageDialog();
            // Same create, compose, set up and show order as for queue creation, with a message
            // dialog.
            this.ComponentCompositionService.SatisfyImportsOnce(createMessage);
            createMessage.Setup(parameters);
            this.ShellService.ShowModalDialog(new ShowDialogParameters { Dialog = createMessage });
        }

        public void ShowViewMessageUI(ViewMessageUIParameters parameters)
        {
            var viewMessage = new ViewMessageDialog();
            // A new instance per call means no state carries over between viewed messages.
            this.ComponentCompositionService.SatisfyImportsOnce(viewMessage);
            viewMessage.Setup(parameters);
            this.ShellService.ShowModalDialog(new ShowDialogParameters { Dialog = viewMessage });
        }

        #endregion
    }
}
