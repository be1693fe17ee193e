using System;
using System.Threading;

namespace JalvaDor.Framework.Threading
{
    partial class AsyncBridge
    {
        partial class AsyncBridgeSynchronizationContext
        {
            public void EndMessageLoop()
            {
                Post(_ => done = true, null);
            }

            public void BeginMessageLoop()
            {
                while (!done)
                {
                    Tuple<SendOrPostCallback, object> task = null;
                    lock (items)
                    {
                        if (items.Count > 0)
                            task = items.Dequeue();
                        else
                            Monitor.Wait(items);
                    }
                    if (task != null)
                    {
                        task.Item1(task.Item2);
                        if (InnerException != null)
                            throw new AggregateException("AsyncBridge.RunSync method threw an exception.", InnerException);
                    }
                }
            }
        }
    }
}
