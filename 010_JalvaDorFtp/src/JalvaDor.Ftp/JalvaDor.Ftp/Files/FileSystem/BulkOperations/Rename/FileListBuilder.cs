/*
 * Prepares a rename as a single move operation from the source node ID to the target node ID,
 * built on a background thread. The result, a cancellation or an error comes back through Stopped,
 * which is raised on the worker thread. IsRunning stays true from Start until the worker ends.
 */
using System;
using System.Threading;
using System.Linq;
using System.ComponentModel.Composition;
using System.Collections.Generic;

using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Ftp.Contracts.FileSystem;

internal sealed class RenameFileListBuilder : IRenameFileListBuilder
{
    RenameFileListBuilderParameters _parameters;

    Thread _thread;
    volatile bool _isRunning;

	[Import]
	IFtpFileSystemService FtpFileSystemService { get; set; }

    public RenameFileListBuilderParameters Parameters { get { return _parameters; } set { _parameters = value; } }

    void RaiseStopped(FileBulkOperationPreparationStopEventArgs e)
    {
        if (Stopped != null)
            Stopped(this, e);
    }

    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

    /// <summary>
    /// Handlers added here are not stored, so no confirmation request ever reaches a subscriber.
    /// </summary>
    public event EventHandler<RenameFileListBuilderConfirmationEventArgs> ConfirmationRequired { add { } remove { } }

    /// <summary>
    /// Refuses to start while a run is active or when no parameters are set. The flag is set before
    /// the thread is created, so an immediate second Start throws.
    /// </summary>
    public void Start()
    {
        if (IsRunning || Parameters == null)
            throw new InvalidOperationException();

        _isRunning = true;
        lock (this)
        {
            _thread = new Thread(ThreadFunction);
            _thread.Start(Parameters);
        }
    }

    void ThreadFunction(object oParams)
    {
        _isRunning = true;

        try
        {
            RenameFileListBuilderParameters parms = (RenameFileListBuilderParameters)oParams;

            // The target project and service repeat the source ones, so the operation never
            // crosses projects or services.
            FileBulkOperationParameters operationParameters = new FileBulkOperationParameters
            {
                OperationType = FileBulkOperationType.Rename,
                SourceProject = parms.Project,
                SourceServiceName = parms.ServiceName,
                TargetProject = parms.Project,
                TargetServiceName = parms.ServiceName
            };

            // PREP DATA
            var provider = FtpFileSystemService.GetProvider(parms.Project);
            // for FTP projects, this is really just a rename

            List<FileOperationParameters> list = new List<FileOperationParameters>(1);
            // One Move item carries the whole rename. No children are listed, so renaming a
            // directory produces no separate items for its contents.
            list.Add(new FileOperationParameters
            {
                OperationType = FileOperationType.Move,
                SourceLocation = new FileOperationLocation
                {
                    Project = parms.Project,
                    ServiceName = parms.ServiceName,
                    FileSystemNodeID = parms.SourceFileNodeID
                },
                TargetLocation = new FileOperationLocation
                {
                    Project = parms.Project,
                    ServiceName = parms.ServiceName,
                    FileSystemNodeID = parms.TargetFileNodeID
                }
            });

            operationParameters.OperationItems = list.ToArray();
            // PREP DATA

            RaiseStopped(new FileBulkOperationPreparationStopEventArgs { Result = operationParameters });
        }
        catch (ThreadAbortException)
        {
            // Reached when Cancel aborts the thread while the list is still being built.
            RaiseStopped(new FileBulkOperationPreparationStopEventArgs { IsCancelled = true });
        }
        catch (Exception e)
        {
            RaiseStopped(new FileBulkOperationPreparationStopEventArgs { ErrorException = e });
        }
        finally
        {
            _isRunning = false;
        }
    }

    /// <summary>
    /// Returns when idle. Otherwise it aborts the worker under the same lock that Start holds while
    /// creating it.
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

    #region Pseudo-Interface

    public FileBulkOperationType? OperationType { get { return FileBulkOperationType.Rename; } }

    #endregion
}
