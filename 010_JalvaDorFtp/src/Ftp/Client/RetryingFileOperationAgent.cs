/*
 * Wraps a file-operation agent so that a run stopped by a connection failure is restarted on a
 * pool thread instead of being reported, at most three times per wrapper. Progress events pass
 * straight through. Stopped is forwarded only when no restart is attempted. While a restart is
 * pending, IsRunning stays true so callers do not mistake the gap for completion.
 */
using System;
using System.Threading;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.Operations;
using Rebex.Net;

/// <summary>
/// RetryingFileOperationAgent
/// </summary>
sealed class RetryingFileOperationAgent : JalvaDor.Contracts.Files.Operations.IFileOperationAgent, IDisposable
{
	/// <summary>
	/// Counts restarts over the wrapper's whole life and is never reset, so the limit of three is
	/// shared by every Start.
	/// </summary>
	private int resetCounter = 0;
	/// <summary>
	/// Set on the thread raising Stopped and cleared on the pool thread, hence volatile.
	/// </summary>
	private volatile bool restart = false;

	private IFileOperationAgent FileOperationAgent { get; }

	public RetryingFileOperationAgent(IFileOperationAgent backend)
	{
		FileOperationAgent = backend;

		FileOperationAgent.Stopped += OnStopped;
		FileOperationAgent.ProgressChanged += OnProgressChanged;
	}

	private void OnProgressChanged(object sender, FileOperationProgressChangeEventArgs e)
	{
		ProgressChanged?.Invoke(sender, e);
	}

	private void OnStopped(object sender, FileOperationStopEventArgs e)
	{
		// check whether the exception should be invoked or operation should be restarted in case of such exception
		if (e.Reason == FileOperationStopReason.Failure && e.Exception != null)
		{
			Annotations annotations = e.Tag as Annotations;
			if(annotations != null)
			{
				// The stop tag's annotations must carry the provider and the FTP client under
				// these keys, because the casts throw on any other types.
				var provider = (FtpFileSystemProvider)annotations.GetValue(ResourceStrings.GetString(-1251514956));
				var ftp = (IFtp)annotations.GetValue(ResourceStrings.GetString(-1251515001));

				if (provider.IsConnectionFailure(ftp, e.Exception))
				{
					if (resetCounter < 3)
					{
						resetCounter++;
						// Example: the first failure restarts at once, while the second and third
						// first wait four seconds on the thread raising Stopped. A fourth failure
						// falls through to Stopped.
						if (resetCounter > 1)
							Thread.Sleep(4000);
                        restart = true;
						ThreadPool.QueueUserWorkItem((x) =>
						{
							try
							{
								// Start is issued only once the backend reports that the failing
								// run has ended.
								while (FileOperationAgent.IsRunning)
									Thread.Sleep(10);
								FileOperationAgent.Start();
							}
							catch (Exception)
							{
                                /* Ignore */
							}
							finally
							{
								restart = false;
							}
						});
						// Returning here hides this failure from subscribers, so Stopped reports
						// only the final outcome.
						return;
					}
				}
			}
		}

		Stopped?.Invoke(sender, e);
	}

	public FileOperationParameters Parameters
	{
		get => FileOperationAgent.Parameters;
		set => FileOperationAgent.Parameters = value;
	}

	public void Start() => FileOperationAgent.Start();

	public void Cancel() => FileOperationAgent.Cancel();

	public bool IsRunning => restart || FileOperationAgent.IsRunning;

	public event EventHandler<FileOperationStopEventArgs> Stopped;
	public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;

	public void Dispose()
	{
		IDisposable disposable = FileOperationAgent as IDisposable;
		if (disposable != null)
		{
			disposable.Dispose();
		}

		FileOperationAgent.Stopped -= OnStopped;
		FileOperationAgent.ProgressChanged -= OnProgressChanged;
	}
}
