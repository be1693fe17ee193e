/*
 * Adapts a delegate that produces FileBulkOperationParameters into an agent that builds a delete
 * list. Both constructors pass the delegate to the base, with or without a cancellation token, and
 * this class only reports Delete as its operation type.
 */
using System;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Files.BulkOperations.Delete
{
    public class AsyncDeletionFileListBuilder : AsyncFileBulkOperationAgent<DeletionFileListBuilderParameters>, IDeletionFileListBuilder
    {
        /// <summary>
        /// Fixed at Delete and nullable only to match the nullable OperationType override.
        /// </summary>
        readonly FileBulkOperationType? operationType = FileBulkOperationType.Delete;

        public AsyncDeletionFileListBuilder(Func<Task<FileBulkOperationParameters>> task)
            : base(task)
        {
        }

        public AsyncDeletionFileListBuilder(Func<System.Threading.CancellationToken, Task<FileBulkOperationParameters>> task)
            : base(task)
        { }

        public override FileBulkOperationType? OperationType => operationType;
    }
}
