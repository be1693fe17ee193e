/*
 * Creates the directory at an operation's source location on a background thread and reports the
 * outcome through events. Start checks that Parameters is set and nothing is running, sets the
 * shared isRunning flag and starts a thread that receives Parameters. Run resolves the source
 * node's path, creates the directory if absent, copies selected attribute flags from the
 * annotations onto it, and then raises ProgressChanged and Stopped. Cancel aborts that thread
 * under the same lock as Start, and Run reports the abort as a cancellation. Both events are
 * raised on the worker thread.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;

using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

internal sealed class FileOperationAgent : IFileOperationAgent
{
  private FileOperationParameters parameters;

  [Import]
  private ILocalFileSystemService localFileSystemService;

  private volatile Boolean isRunning;
  private Thread thread;

  public FileOperationParameters Parameters
  {
    get { return parameters; }
    set { parameters = value; }
  }

  public void Start()
  {
    if (Parameters == null || IsRunning)
      throw new InvalidOperationException();
    // The flag is set before the thread exists, so a second Start call throws even while the
    // thread is still being created.
    isRunning = true;
    try
    {
      lock (this)
      {
        // A background thread does not keep the process alive if the operation is still running at
        // exit.
        thread = new Thread(Run) { IsBackground = true };
        thread.Start(Parameters);
      }
    }
    catch (Exception ex)
    {
      // A failure to create or start the thread is reported through Stopped with Failure instead
      // of being thrown to the caller.
      isRunning = false;
      OnStopped(new FileOperationStopEventArgs
      {
        Reason = FileOperationStopReason.Failure,
        Exception = ex
      });
    }
  }

  private void Run(object state)
  {
    isRunning = true;
    try
    {
      var operationParameters = (FileOperationParameters)state;
      // Only the Path property of the node is requested from the provider.
      var path = localFileSystemService.GetProvider().GetNodeByID(operationParameters.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Path).Path;
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
      var attributes = FileAttributes.Normal;
      var nodeAttributes = operationParameters.Annotations.GetValueOrDefault<FileSystemNodeAttributes>(StringResolver.GetString(-1741631783));
      // Each flag is mapped on its own; for example Readonly plus Hidden gives Normal | ReadOnly |
      // Hidden.
      if ((nodeAttributes & FileSystemNodeAttributes.Readonly) == FileSystemNodeAttributes.Readonly)
        attributes |= FileAttributes.ReadOnly;
      if ((nodeAttributes & FileSystemNodeAttributes.System) == FileSystemNodeAttributes.System)
        attributes |= FileAttributes.System;
      if ((nodeAttributes & FileSystemNodeAttributes.Hidden) == FileSystemNodeAttributes.Hidden)
        attributes |= FileAttributes.Hidden;
      // Attributes are set only when some flag was mapped, and an error here is ignored, so
      // creating the directory still counts as a success.
      if (attributes != FileAttributes.Normal)
        try
        {
          var directory = new DirectoryInfo(path);
          directory.Attributes = attributes;
        }
        catch { }
      // Progress is reported once, at 100, just before Stopped.
      OnProgressChanged(new FileOperationProgressChangeEventArgs { CompletionPercentage = 100 });
      OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Success });
    }
    catch (ThreadAbortException)
    {
      // Thread.Abort from Cancel arrives here and is reported as a cancellation.
      OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Cancel });
    }
    catch (Exception ex)
    {
      OnStopped(new FileOperationStopEventArgs
      {
        Reason = FileOperationStopReason.Failure,
        Exception = ex
      });
    }
    finally
    {
      // The flag is cleared on every path, so IsRunning is false once Stopped has been raised.
      isRunning = false;
    }
  }

  private void OnStopped(FileOperationStopEventArgs e)
  {
    if (Stopped != null)
      Stopped(this, e);
  }

  private void OnProgressChanged(FileOperationProgressChangeEventArgs e)
  {
    if (ProgressChanged != null)
      ProgressChanged(this, e);
  }

  public void Cancel()
  {
    if (!IsRunning)
      return;
    // The lock is the one Start holds while it assigns and starts the thread.
    lock (this)
      thread.Abort();
  }

  public Boolean IsRunning
  {
    get { return isRunning; }
  }

  public event EventHandler<FileOperationStopEventArgs> Stopped;

  public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;
}
