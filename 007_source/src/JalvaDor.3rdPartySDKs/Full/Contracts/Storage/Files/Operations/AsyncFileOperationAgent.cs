/*
 * Wraps a task-returning delegate as a file operation agent that starts once and reports through
 * ProgressChanged and Stopped events. The Create overloads adapt four delegate shapes to one
 * internal signature taking a progress sink and a token, and only shapes that take a token make
 * the agent cancellable. Start checks Parameters and a one-time flag, then Run awaits the task and
 * raises Stopped with a Success, Cancel or Failure reason. The agent passes itself as the progress
 * sink, so each report becomes a ProgressChanged event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Files.Operations
{
	public class AsyncFileOperationAgent : IFileOperationAgent, IProgress<FileOperationProgress>
	{
		private Func<IProgress<FileOperationProgress>, CancellationToken, Task> _task;
		/// <summary>
		/// True only when the wrapped delegate takes a CancellationToken; otherwise Run creates no
		/// token source and Cancel has nothing to signal.
		/// </summary>
		private bool _isCancellable;
		private CancellationTokenSource _cancellationTokenSource;
		private Task _runningTask;
		private FileOperationParameters _parameters;
		private object _startLock = new object();
		/// <summary>
		/// Read and set under _startLock, so two concurrent Start calls cannot both pass the check.
		/// </summary>
		private bool _isStarted;
		private AsyncFileOperationAgent(Func<IProgress<FileOperationProgress>, CancellationToken, Task> task, bool isCancellable)
		{
			if (task == null)
				throw new ArgumentNullException(nameof(task));
			_task = task;
			_isCancellable = isCancellable;
		}

		public static IFileOperationAgent Create(Func<Task> task)
		{
			return new AsyncFileOperationAgent(
				(progress, cancellationToken) => task(),
				isCancellable: false);
		}
		public static IFileOperationAgent Create(Func<IProgress<FileOperationProgress>, Task> task)
		{
			return new AsyncFileOperationAgent(
				(progress, cancellationToken) => task(progress),
				isCancellable: false);
		}
		public static IFileOperationAgent Create(Func<CancellationToken, Task> task)
		{
			return new AsyncFileOperationAgent(
				(progress, cancellationToken) => task(cancellationToken),
				isCancellable: true);
		}
		public static IFileOperationAgent Create(Func<IProgress<FileOperationProgress>, CancellationToken, Task> task)
		{
			return new AsyncFileOperationAgent(task, isCancellable: true);
		}
		public FileOperationParameters Parameters
		{
			get { return _parameters; }
			set { _parameters = value; }
		}

		public void Start()
		{
			// Read once into a local so that the value checked here is the same value Run stamps
			// onto the stop event, even if the property changes meanwhile.
			var parameters = Parameters;
			if (parameters == null)
				throw new InvalidOperationException("Cannot start file operation with no parameters.");

			lock (_startLock)
			{
				if (_isStarted)
					throw new Exception("Operation agent has been already started.");
				_isStarted = true;
			}

			Run(parameters);
		}

		/// <summary>
		/// Being async void, Start returns before the task ends and the outcome is seen only
		/// through Stopped; the task's own exceptions are caught below.
		/// </summary>
		private async void Run(FileOperationParameters parameters)
		{
			var cancellationTokenSource = _cancellationTokenSource = _isCancellable ? new CancellationTokenSource() : null;

			try
			{
				FileOperationStopEventArgs e = null;
				try
				{
					// A non-cancellable agent passes default(CancellationToken), which is never
					// cancelled; the task is stored so Cancel and IsRunning can see it.
					_runningTask = _task(this, cancellationTokenSource?.Token ?? default(CancellationToken));
					await _runningTask.ConfigureAwait(false);
					e = new FileOperationStopEventArgs()
					{
						Reason = FileOperationStopReason.Success,
					};
				}
				catch (OperationCanceledException)
				{
					// TaskCanceledException derives from OperationCanceledException, so it also
					// ends up as Cancel rather than Failure.
					e = new FileOperationStopEventArgs()
					{
						Reason = FileOperationStopReason.Cancel
					};
				}
				catch (Exception ex)
				{
					e = new FileOperationStopEventArgs()
					{
						Reason = FileOperationStopReason.Failure,
						Exception = ex
					};
				}
				finally
				{
					// Runs after whichever branch ran, so e is set here and every stop event
					// carries the parameters.
					e.Operation = parameters;
				}

				Stopped?.Invoke(this, e);
			}
			finally
			{
				// The source is disposed only after the Stopped handlers have returned.
				cancellationTokenSource?.Dispose();
			}
		}
		public void Cancel()
		{
			// Returns without effect before Run has stored a task, after the task completes, for a
			// non-cancellable agent and on a repeated call.
			var task = _runningTask;
			if (task is null)
				return;
			if (task.IsCompleted)
				return;
			var cancellationTokenSource = _cancellationTokenSource;
			if (cancellationTokenSource is null || cancellationTokenSource.IsCancellationRequested)
				return;
			cancellationTokenSource.Cancel();
		}
		public bool IsRunning
		{
			get
			{
				var task = _runningTask;
				return task != null && !task.IsCompleted;
			}
		}
		public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;
		public event EventHandler<FileOperationStopEventArgs> Stopped;
		/// <summary>
		/// The agent itself is the progress argument given to the delegate; each non-null report is
		/// copied into new event args, and reports are dropped while nobody listens.
		/// </summary>
		void IProgress<FileOperationProgress>.Report(FileOperationProgress progress)
		{
			if (progress == null)
				return;
			var handler = ProgressChanged;
			if (handler == null)
				return;

			handler(this, new FileOperationProgressChangeEventArgs()
			{
				BytesTransferred = progress.BytesTransferred,
				TotalBytes = progress.TotalBytes,
				Speed = progress.Speed,
				TimeRemaining = progress.TimeRemaining,
				CompletionPercentage = progress.CompletionPercentage
			});
		}
	}
}
