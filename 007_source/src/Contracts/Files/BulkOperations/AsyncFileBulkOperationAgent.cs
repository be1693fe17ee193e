/*
 * Runs a supplied asynchronous preparation delegate on the thread pool, one run at a time, and
 * reports the outcome through the Stopped event. Start checks Parameters and sets a lock-guarded
 * busy flag before handing off to Run. Run clears that flag and raises Stopped once the task
 * completes, is cancelled or throws. Cancel and IsRunning read the task and token source that Run
 * stores in fields. Cancellation is only possible when the token-taking constructor was used.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Files.BulkOperations
{
    public abstract class AsyncFileBulkOperationAgent<TParameters> : IFileBulkOperationPreparationAgent
    {
        readonly Func<CancellationToken, Task<FileBulkOperationParameters>> task;

        bool isCancellable;
        CancellationTokenSource cancellationSource;
        Task<FileBulkOperationParameters> activeTask;

        readonly object blockingGate = new object();
        bool isBlocked;

        EventHandler<FileBulkOperationPreparationStopEventArgs> stopped;

        /// <summary>
        /// Both protected constructors route here. A null delegate throws ArgumentNullException,
        /// also through the token-less overload, because that overload forwards null instead of
        /// wrapping it.
        /// </summary>
        AsyncFileBulkOperationAgent(Func<CancellationToken, Task<FileBulkOperationParameters>> task, bool isCancellable)
        {
            this.task = task ?? throw new ArgumentNullException(nameof(task));
            this.isCancellable = isCancellable;
        }

        /// <summary>
        /// Wraps the delegate so it ignores the token and marks the agent non-cancellable, so Run
        /// creates no CancellationTokenSource and Cancel returns without effect.
        /// </summary>
        protected AsyncFileBulkOperationAgent(Func<Task<FileBulkOperationParameters>> task)
            : this(task == null ? null : new Func<CancellationToken, Task<FileBulkOperationParameters>>(_ => task()), false)
        {
        }

        protected AsyncFileBulkOperationAgent(Func<CancellationToken, Task<FileBulkOperationParameters>> task)
            : this(task, true)
        {
        }

        public TParameters Parameters { get; set; }

        public void Start()
        {
            // Casting to object lets the null check compile for any TParameters; a value-type
            // argument boxes to non-null and always passes.
            if ((object)Parameters == null)
                throw new InvalidOperationException($"{nameof(Parameters)} is not initialized.");

            // Test-and-set under the lock means that of two concurrent Start calls only one
            // proceeds; the other throws.
            lock (blockingGate)
            {
                if (isBlocked)
                    throw new Exception("Currently active bulk operations agent is already running.");
                isBlocked = true;
            }

            Run();
        }

        private async void Run()
        {
            // Stored in the field so Cancel can reach it; for non-cancellable agents both stay
            // null and the default token is passed instead.
            var cancellationSource = this.cancellationSource = isCancellable ? new CancellationTokenSource() : null;

            try
            {
                FileBulkOperationPreparationStopEventArgs e = null;

                try
                {
                    activeTask = Task.Run( // allows to cancel synchronous tasks
                        () => this.task(cancellationSource?.Token ?? default),
                        cancellationSource?.Token ?? default);

                    var resultTask = await activeTask.ConfigureAwait(false);

                    e = new FileBulkOperationPreparationStopEventArgs
                    {
                        Result = resultTask
                    };
                }
                catch (OperationCanceledException)
                {
                    e = new FileBulkOperationPreparationStopEventArgs
                    {
                        IsCancelled = true
                    };
                }
                catch (Exception ex)
                {
                    e = new FileBulkOperationPreparationStopEventArgs
                    {
                        ErrorException = ex
                    };
                }
                finally
                {
                    // The flag is cleared before Stopped is raised, so a handler may call Start
                    // again without getting the busy exception.
                    lock (blockingGate)
                    {
                        isBlocked = false;
                    }

                    // Exactly one of Result, IsCancelled or ErrorException is set on e, depending
                    // on which branch ran.
                    stopped?.Invoke(this, e);
                }
            }
            finally
            {
                cancellationSource?.Dispose();
                cancellationSource = null;
            }
        }

        public void Cancel()
        {
            var activeTask = this.activeTask;
            if (activeTask == null)
                return;

            // A finished task is left alone, so a late Cancel does not touch a source that Run may
            // already have disposed.
            if (activeTask.IsCompleted)
                return;

            var cancellationSource = this.cancellationSource;
            if (cancellationSource == null || cancellationSource.IsCancellationRequested)
                return;

            cancellationSource.Cancel();
        }

        public bool IsRunning
        {
            get
            {
                var activeTask = this.activeTask;
                if (activeTask == null)
                    return false;

                return !activeTask.IsCompleted;
            }
        }

        public abstract FileBulkOperationType? OperationType { get; }

        public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped
        {
            add
            {
                // Lock-free add: CompareExchange retries whenever another thread replaced the
                // delegate between the read and the write.
                EventHandler<FileBulkOperationPreparationStopEventArgs> originalValue, comparedValue = stopped;
                do
                {
                    originalValue = comparedValue;
                    var newValue = (EventHandler<FileBulkOperationPreparationStopEventArgs>)Delegate.Combine(originalValue, value);
                    comparedValue = Interlocked.CompareExchange(ref stopped, newValue, originalValue);
                }
                while ((object)comparedValue != (object)originalValue);
            }

            remove
            {
                EventHandler<FileBulkOperationPreparationStopEventArgs> originalValue, comparedValue = stopped;
                do
                {
                    originalValue = comparedValue;
                    var newValue = (EventHandler<FileBulkOperationPreparationStopEventArgs>)Delegate.Remove(originalValue, value);
                    comparedValue = Interlocked.CompareExchange(ref stopped, newValue, originalValue);
                }
                while ((object)comparedValue != (object)originalValue);
            }
        }
    }
}
