/*
 * Moves one file-system node from a source to a target location on a background thread and reports
 * the outcome through the Stopped and ProgressChanged events. Start passes Parameters to the
 * thread, which gets the provider for the source project and calls Move with both node IDs. It
 * then raises 100% progress, followed by a stop event with Success or Failure. The volatile
 * running flag blocks a second Start and tells Cancel whether there is a thread to abort.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Ftp.Contracts;
using JalvaDor.Ftp.Contracts.FileSystem;
using JalvaDor.Ftp.Contracts.Support;

internal sealed class MoveOperationAgent : IFileOperationAgent
{
    #region Fields

    /// <summary>
    /// Needs both SourceLocation and TargetLocation, which are read only on the worker thread. A
    /// missing location therefore surfaces as a Failure stop event, not as an exception from Start.
    /// </summary>
    private FileOperationParameters _parameters;

    [Import]
    private IFtpFileSystemService _fileSystemService;

    /// <summary>
    /// Marked volatile so that IsRunning and Cancel, called from other threads, see the worker's
    /// writes.
    /// </summary>
    private volatile bool _isRunning;
    private Thread _thread;

    private EventHandler<FileOperationStopEventArgs> _stopped;
    private EventHandler<FileOperationProgressChangeEventArgs> _progressChanged;

    #endregion

    #region IFileOperationAgent members

    public FileOperationParameters Parameters
    {
        get { return _parameters; }
        set { _parameters = value; }
    }

    public void Start()
    {
        if (Parameters == null || IsRunning)
            throw new InvalidOperationException();

        // Set before the thread exists, so IsRunning is already true when Start returns and a
        // second Start throws.
        _isRunning = true;
        try
        {
            lock (this)
            {
                _thread = new Thread(Work) { IsBackground = true };
                _thread.Start(Parameters);
            }
        }
        catch (Exception ex)
        {
            _isRunning = false;
            // A thread that cannot be created or started is reported through Stopped on the
            // calling thread.
            Work(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Failure, Exception = ex });
        }
    }

    private void Work(object data)
    {
        _isRunning = true;
        try
        {
            var parameters = (FileOperationParameters)data;

            // Only the source project's provider is used, for both node IDs.
            _fileSystemService
                .GetProvider(parameters.SourceLocation.Project)
                .Move(parameters.SourceLocation.FileSystemNodeID, parameters.TargetLocation.FileSystemNodeID);

            // Progress jumps from nothing straight to 100, because the agent reports no
            // intermediate steps.
            Work(new FileOperationProgressChangeEventArgs { CompletionPercentage = 100 });

            Work(new FileOperationStopEventArgs
            {
                Reason = FileOperationStopReason.Success
            });
        }
        catch (Exception ex)
        {
            Work(new FileOperationStopEventArgs
            {
                Reason = FileOperationStopReason.Failure,
                Exception = ex
            });
        }
        finally
        {
            // Cleared only after Stopped has been raised, so handlers still see IsRunning as true.
            _isRunning = false;
        }
    }

    private void Work(FileOperationStopEventArgs e)
    {
        if (_stopped != null)
            _stopped(this, e);
    }

    private void Work(FileOperationProgressChangeEventArgs e)
    {
        if (_progressChanged != null)
            _progressChanged(this, e);
    }


    /// <summary>
    /// Does nothing when idle. Otherwise it aborts the worker thread, under the same lock that
    /// Start holds while creating it.
    /// </summary>
    public void Cancel()
    {
        if (!IsRunning)
            return;

        lock (this)
        {
            _thread.Abort();
        }
    }

    public bool IsRunning { get { return _isRunning; } }

    public event EventHandler<FileOperationStopEventArgs> Stopped
    {
        add
        {
            EventHandler<FileOperationStopEventArgs> initialValue;
            EventHandler<FileOperationStopEventArgs> computedValue;
            // Lock-free subscribe: if another thread replaced the delegate between the read and
            // CompareExchange, the loop retries, so concurrent adds and removes are not lost.
            do
            {
                initialValue = _stopped;
                computedValue = initialValue + value;
            }
            while (
                System.Threading.Interlocked.CompareExchange(ref _stopped, computedValue, initialValue) != initialValue);
        }
        remove
        {
            EventHandler<FileOperationStopEventArgs> initialValue;
            EventHandler<FileOperationStopEventArgs> computedValue;
            do
            {
                initialValue = _stopped;
                computedValue = initialValue - value;
            }
            while (
                System.Threading.Interlocked.CompareExchange(ref _stopped, computedValue, initialValue) != initialValue);
        }
    }

    public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged
    {
        add
        {
            EventHandler<FileOperationProgressChangeEventArgs> initialValue;
            EventHandler<FileOperationProgressChangeEventArgs> computedValue;
            do
            {
                initialValue = _progressChanged;
                computedValue = initialValue + value;
            }
            while (
                System.Threading.Interlocked.CompareExchange(ref _progressChanged, computedValue, initialValue) != initialValue);
        }
        remove
        {
            EventHandler<FileOperationProgressChangeEventArgs> initialValue;
            EventHandler<FileOperationProgressChangeEventArgs> computedValue;
            do
            {
                initialValue = _progressChanged;
                computedValue = initialValue - value;
            }
            while (
                System.Threading.Interlocked.CompareExchange(ref _progressChanged, computedValue, initialValue) != initialValue);
        }
    }

    #endregion
}
