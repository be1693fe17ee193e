// Added: what the Amazon agents written here share (upload, directory creation): the work runs as a task, and its
// end is told by Stopped with Success, Cancel or Failure.
using System;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.Operations;

internal abstract class AmazonTaskAgent : IFileOperationAgent
{
	private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
	private volatile bool isRunning;

	public FileOperationParameters Parameters { get; set; }

	public bool IsRunning => isRunning;

	public event EventHandler<FileOperationStopEventArgs> Stopped;

	public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;

	protected abstract Task RunAsync(FileOperationParameters parameters, CancellationToken cancellationToken);

	protected void OnProgressChanged(FileOperationProgressChangeEventArgs e) => ProgressChanged?.Invoke(this, e);

	public void Start()
	{
		if (Parameters == null || IsRunning)
			throw new InvalidOperationException();

		isRunning = true;
		Task.Run(async () =>
		{
			var args = new FileOperationStopEventArgs { Reason = FileOperationStopReason.Success };
			try
			{
				await RunAsync(Parameters, cancellation.Token).ConfigureAwait(false);
			}
			catch (OperationCanceledException) when (cancellation.IsCancellationRequested)
			{
				args = new FileOperationStopEventArgs { Reason = FileOperationStopReason.Cancel };
			}
			catch (Exception e)
			{
				args = new FileOperationStopEventArgs { Reason = FileOperationStopReason.Failure, Exception = e };
			}
			isRunning = false;
			Stopped?.Invoke(this, args);
		});
	}

	public void Cancel() => cancellation.Cancel();
}
