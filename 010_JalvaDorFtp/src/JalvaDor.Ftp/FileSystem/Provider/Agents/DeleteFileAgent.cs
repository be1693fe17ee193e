/*
 * Deletes one file-system node on a background thread and reports the outcome through the Stopped
 * and ProgressChanged events. Start starts a worker and passes it the current Parameters. The
 * worker gets the provider for the source project from the imported service, deletes the node by
 * its ID, then raises progress 100 followed by a Success stop. A thread abort from Cancel becomes
 * a Cancel stop and any other exception a Failure stop; the running flag is cleared only after
 * Stopped has fired.
 */
using System;
using System.Threading;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Ftp.Contracts.FileSystem;

internal sealed class DeleteOperationAgent : IFileOperationAgent
{
	FileOperationParameters agent;

	[Import]
	IFtpFileSystemService fileSystemService;

	volatile bool running;

	Thread thread;

	event EventHandler<FileOperationStopEventArgs> stopped;

	event EventHandler<FileOperationProgressChangeEventArgs> progressChanged;

	public FileOperationParameters Parameters {
		get { return agent; }
		set { agent = value; }
	}

	#region IFileOperationAgent Members

	public void Start ()
	{
		if (Parameters == null || IsRunning)
			throw new InvalidOperationException ();

		// Set before the thread exists, so IsRunning is already true when Start returns.
		running = true;

		try {
			// Cancel takes the same lock, so it cannot reach the thread field before the thread is
			// assigned and started.
			lock (this) {
				thread = new Thread (ThreadProc) { IsBackground = true };
				thread.Start (Parameters);
			}
		} catch (Exception ex) {
			// If the thread cannot be created or started, the Failure stop is raised on the
			// caller's own thread.
			running = false;

			ThreadProc (new FileOperationStopEventArgs {
				Reason = FileOperationStopReason.Failure,
				Exception = ex
			});
		}
	}

	void ThreadProc (object parameter)
	{
		running = true;

		try {
			var agent = (FileOperationParameters)parameter;

			var provider = fileSystemService.GetProvider (agent.SourceLocation.Project);
			provider.Delete(agent.SourceLocation.FileSystemNodeID);

			ThreadProc (new FileOperationProgressChangeEventArgs { CompletionPercentage = 100 });
			ThreadProc (new FileOperationStopEventArgs {
				Reason = FileOperationStopReason.Success
			});
		} catch (ThreadAbortException) {
			ThreadProc (new FileOperationStopEventArgs {
				Reason = FileOperationStopReason.Cancel
			});
		} catch (Exception ex) {
			ThreadProc (new FileOperationStopEventArgs {
				Reason = FileOperationStopReason.Failure,
				Exception = ex
			});
		} finally {
			running = false;
		}
	}

	void ThreadProc (FileOperationStopEventArgs a)
	{
		// Copying the delegate first means an unsubscribe between the check and the call cannot
		// lead to a call on null.
		var st = stopped;
		if (st != null)
			st(this, a);
	}

	void ThreadProc (FileOperationProgressChangeEventArgs a)
	{
		var st = progressChanged;
		if (st != null)
			st(this, a);
	}

	public void Cancel ()
	{
		if (!IsRunning)
			return;

		lock (this) {
			thread.Abort ();
		}
	}

	public bool IsRunning {
		get { return running; }
	}

	public event EventHandler<FileOperationStopEventArgs> Stopped {
		add { stopped += value; }
		remove { stopped -= value; }
	}

	public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged {
		add { progressChanged += value; }
		remove { progressChanged -= value; }
	}

	#endregion
}
