using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Framework.Threading
{
    partial class ThreadPoolAsyncQueueWorker
    {
        private readonly Queue<Func<Task>> queue = new Queue<Func<Task>>();
        private bool isRunning;
        private Task future;

        public void EnqueueAction(Func<Task> action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            lock (queue)
            {
                queue.Enqueue(action);
                if (!isRunning)
                {
                    isRunning = true;
                    future = Task.Run(() => Work());
                }
            }
        }

        public void WaitForCompletion()
        {
            lock (queue)
            {
                while (isRunning)
                    Monitor.Wait(queue);
            }
        }

        public void ClearPendingActions()
        {
            lock (queue)
                queue.Clear();
        }
    }
}
