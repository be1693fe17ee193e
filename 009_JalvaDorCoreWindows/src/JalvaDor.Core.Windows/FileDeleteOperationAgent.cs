/*
 * Deletes one local file or directory on a background thread, either permanently or to the Recycle
 * Bin. Start checks the preconditions, marks the agent running and starts a thread with the
 * current Parameters. Run resolves the source node through the imported local file system provider
 * and deletes it. It then raises ProgressChanged at 100 followed by Stopped with Success, Cancel
 * or Failure. Cancel aborts the worker thread. Events are raised on the worker thread, except a
 * failed Start, which raises Stopped on the caller's thread.
 */
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using Microsoft.VisualBasic.FileIO;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;

internal sealed class FileDeleteOperationAgent : IFileOperationAgent
{
    /// <summary>
    /// Run receives the value that was current at Start, so replacing Parameters afterwards does
    /// not change a running delete.
    /// </summary>
    private FileOperationParameters parameters;

    [Import]
    private ILocalFileSystemService localFileSystemService;

    /// <summary>
    /// Volatile because the worker thread writes it and callers read it through IsRunning.
    /// </summary>
    private volatile bool isRunning;
    private Thread thread;

    public FileOperationParameters Parameters
    {
        get { return parameters; }
        set { parameters = value; }
    }

    public void Start()
    {
        // Calling Start again while running throws, as does calling it with no Parameters.
        if (Parameters == null || IsRunning)
            throw new InvalidOperationException();

        // Set before the thread exists, so IsRunning is already true when Start returns.
        isRunning = true;
        try
        {
            // Cancel takes the same lock, so a Cancel that sees IsRunning true waits until the
            // thread field has been assigned and started.
            lock (this)
            {
                thread = new Thread(new ParameterizedThreadStart(Run)) { IsBackground = true };
                thread.Start(Parameters);
            }
        }
        catch (Exception ex)
        {
            isRunning = false;
            // A failure to start is reported through Stopped instead of being thrown to the
            // caller.
            OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Failure, Exception = ex });
        }
    }

    private void Run(object state)
    {
        isRunning = true;
        try
        {
            var operationParameters = (FileOperationParameters)state;
            var provider = localFileSystemService.GetProvider();
            string nodeId = operationParameters.SourceLocation.FileSystemNodeID;
            var node = ((IFileSystemProvider)provider).GetNodeByID(nodeId, FileSystemNodeProperties.Path | FileSystemNodeProperties.Type);
            // Only the presence of the annotation key matters; its value is ignored.
            bool toRecycleBin = operationParameters.Annotations.ContainsKey(StringResolver.GetString(-1741631810));

            // Any node type other than File is treated as a directory. If the path no longer
            // exists, nothing is deleted and the operation still reports Success.
            if (node.NodeType == FileSystemNodeType.File)
            {
                if (File.Exists(node.Path))
                {
                    if (toRecycleBin)
                    {
                        SendFileToRecycleBin(node.Path);
                    }
                    else
                    {
                        try
                        {
                            File.Delete(node.Path);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Clears read-only and retries once. A second failure reaches the
                            // outer catch and is reported as Failure.
                            var fileInfo = new FileInfo(node.Path);
                            if (fileInfo.IsReadOnly)
                                fileInfo.IsReadOnly = false;
                            File.Delete(node.Path);
                        }
                    }
                }
            }
            else if (Directory.Exists(node.Path))
            {
                if (toRecycleBin)
                {
                    SendDirectoryToRecycleBin(node.Path);
                }
                else
                {
                    try
                    {
                        Directory.Delete(node.Path, true);
                    }
                    catch (IOException)
                    {
                        // Only the top directory's ReadOnly attribute is cleared. The retry is
                        // non-recursive, so it removes the directory only if it is empty by then;
                        // otherwise the IOException becomes Failure.
                        var directoryInfo = new DirectoryInfo(node.Path);
                        var attributes = directoryInfo.Attributes;
                        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            attributes &= ~FileAttributes.ReadOnly;
                            directoryInfo.Attributes = attributes;
                        }
                        Directory.Delete(node.Path);
                    }
                }
            }

            // No intermediate progress is reported; it goes straight to 100.
            OnProgressChanged(new FileOperationProgressChangeEventArgs { CompletionPercentage = 100 });
            OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Success });
        }
        catch (ThreadAbortException)
        {
            // The abort comes from Cancel. The runtime rethrows ThreadAbortException after this
            // catch, but finally still runs.
            OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Cancel });
        }
        catch (Exception ex)
        {
            OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Failure, Exception = ex });
        }
        finally
        {
            // Cleared only after Stopped has been raised, so a Stopped handler still sees
            // IsRunning true and a Start call from it would throw.
            isRunning = false;
        }
    }

    private void OnStopped(FileOperationStopEventArgs e)
    {
        // Copying the delegate first means an unsubscribe between the null check and the call
        // cannot cause a null invocation.
        var handler = Stopped;
        if (handler != null)
            handler(this, e);
    }

    private void OnProgressChanged(FileOperationProgressChangeEventArgs e)
    {
        var handler = ProgressChanged;
        if (handler != null)
            handler(this, e);
    }

    public void Cancel()
    {
        // Cancelling an idle agent does nothing.
        if (!IsRunning)
            return;
        lock (this)
        {
            thread.Abort();
        }
    }

    public bool IsRunning
    {
        get { return isRunning; }
    }

    public event EventHandler<FileOperationStopEventArgs> Stopped;

    public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;

    // Kept out of Run, so that Run compiles where Microsoft.VisualBasic (the Recycle Bin) is missing (Mono).
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void SendFileToRecycleBin(string path) => FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);

    /// <summary>
    /// As with files, only error dialogs are shown and the directory goes to the Recycle Bin
    /// instead of being removed permanently.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void SendDirectoryToRecycleBin(string path) => FileSystem.DeleteDirectory(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
}
