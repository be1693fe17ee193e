/*
 * Adapts a delegate that produces FileBulkOperationParameters into an agent that builds a rename
 * list and reports Rename as its type. Unlike the delete builder, it also has a
 * ConfirmationRequired event, which code outside the class raises through
 * InvokeConfirmationRequired.
 */
using System;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Files.BulkOperations.Rename
{
    public class AsyncRenameFileListBuilder : AsyncFileBulkOperationAgent<RenameFileListBuilderParameters>, IRenameFileListBuilder
    {
        readonly FileBulkOperationType? operationType = FileBulkOperationType.Rename;

        public AsyncRenameFileListBuilder(Func<Task<FileBulkOperationParameters>> task)
            : base(task)
        {
        }

        public AsyncRenameFileListBuilder(Func<System.Threading.CancellationToken, Task<FileBulkOperationParameters>> task)
            : base(task)
        { }

        public override FileBulkOperationType? OperationType => operationType;

        /// <summary>
        /// Public, so code outside the class can raise the event; with no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        public void InvokeConfirmationRequired(RenameFileListBuilderConfirmationEventArgs e) => ConfirmationRequired?.Invoke(this, e);

        public event EventHandler<RenameFileListBuilderConfirmationEventArgs> ConfirmationRequired;
    }
}
