// Missing from the first commit: IBackgroundOperationsService, imported by FileBulkOperationAgent and exported by none.
// It keeps the operations that run in the background (the bulk file operations register themselves while they run),
// so that the shell can show them and, on exit, offer to cancel them.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;

namespace Services
{
    [Export(typeof(IBackgroundOperationsService))]
    internal sealed class BackgroundOperationsService : IBackgroundOperationsService
    {
        readonly List<IBackgroundOperation> operations = new List<IBackgroundOperation>();

        public IBackgroundOperation[] Operations
        {
            get { lock (operations) return operations.ToArray(); }
        }

        public void RegisterOperation(IBackgroundOperation operation)
        {
            lock (operations)
            {
                if (!operations.Contains(operation))
                    operations.Add(operation);
            }
        }

        public void UnregisterOperation(IBackgroundOperation operation)
        {
            lock (operations) operations.Remove(operation);
        }
    }
}
