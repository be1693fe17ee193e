/*
 * Prepares a bulk delete on a background thread. For every requested node ID it queues a delete
 * operation, and for IDs that parse as directories it also queues one for each descendant the
 * provider lists. The finished list, a cancellation or an error is reported through the Stopped
 * event, which is raised on the worker thread. IsRunning stays true from Start until the worker
 * ends.
 */
using System;
using System.Threading;
using System.Linq;
using System.ComponentModel.Composition;
using System.Collections.Generic;

using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Ftp.Contracts.FileSystem;

internal sealed class DeletionFileListBuilder : IDeletionFileListBuilder
{
    DeletionFileListBuilderParameters _parameters;

    Thread _thread;
    volatile bool _isRunning;

	[Import]
	IFtpFileSystemService FtpFileSystemService { get; set; }

    public DeletionFileListBuilderParameters Parameters { get { return _parameters; } set { _parameters = value; } }

    void RaiseStopped(FileBulkOperationPreparationStopEventArgs e)
    {
        if (Stopped != null)
            Stopped(this, e);
    }

    public event EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped;

    /// <summary>
    /// Throws when a run is active or no parameters are set. _isRunning is set before the thread
    /// exists, so a second Start issued right away is already refused.
    /// </summary>
    public void Start()
    {
        if (IsRunning || Parameters == null)
            throw new InvalidOperationException();

        _isRunning = true;
        lock (this)
        {
            _thread = new Thread(ThreadFunction);
            // The parameters object is handed to the thread here, so replacing Parameters later
            // does not affect this run.
            _thread.Start(Parameters);
        }
    }

    void ThreadFunction(object oParams)
    {
        _isRunning = true;

        try
        {
            DeletionFileListBuilderParameters parms = (DeletionFileListBuilderParameters)oParams;

            FileBulkOperationParameters operationParameters = new FileBulkOperationParameters
            {
                OperationType = FileBulkOperationType.Delete,
                SourceProject = parms.Project,
                SourceServiceName = parms.ServiceName
            };

            IFtpFileSystemProvider provider = FtpFileSystemService.GetProvider(parms.Project);

            // PREP DATA
            Stack<FileOperationParameters> list = new Stack<FileOperationParameters>();

            foreach (string nid in parms.FilesNodeIDs)
            {
                list.Push(new FileOperationParameters
                {
                    OperationType = FileOperationType.Delete,
                    SourceLocation = new FileOperationLocation
                    {
                        Project = parms.Project,
                        ServiceName = parms.ServiceName,
                        FileSystemNodeID = nid
                    },
                    Annotations = parms.Annotations
                });

                // Parse returns null for an ID it cannot read, and the exception that follows is
                // reported below as ErrorException. For directories, descendants at every depth
                // are requested, containers and files alike, including directory placeholder
                // files, with only ID and type filled in.
                if (FileNodeInfo.Parse(nid).GetDirectory())
                    foreach (IFileSystemNode cn in provider.GetChildNodes(nid, new FileSystemChildNodeRetrievalOptions
                    {
                        RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren,
                        NodeTypeFilter = FileSystemNodeType.Container | FileSystemNodeType.File,
                        Flags =  FileSystemChildNodeRetrievalFlags.SortByID | FileSystemChildNodeRetrievalFlags.IncludeDirPlaceholdingFiles
                    }, FileSystemNodeProperties.ID | FileSystemNodeProperties.Type))
                    {
                        list.Push(new FileOperationParameters
                        {
                            OperationType = FileOperationType.Delete,
                            SourceLocation = new FileOperationLocation
                            {
                                Project = parms.Project,
                                ServiceName = parms.ServiceName,
                                FileSystemNodeID = cn.ID
                            },
                            Annotations = parms.Annotations
                        });
                    }
            }

            // ToArray on a Stack yields pop order, newest first. Each directory's descendants
            // therefore come before the directory itself, and the requested IDs come out in
            // reverse. Pushing /d/, /d/a, /d/b/, /d/b/c gives /d/b/c, /d/b/, /d/a, /d/.
            operationParameters.OperationItems = list.ToArray();
            // PREP DATA

            RaiseStopped(new FileBulkOperationPreparationStopEventArgs { Result = operationParameters });
        }
        catch (ThreadAbortException)
        { 
            // Thread.Abort from Cancel lands here, so a cancelled run still reports through
            // Stopped.
            RaiseStopped(new FileBulkOperationPreparationStopEventArgs { IsCancelled = true });
        }
        catch (Exception e)
        {
            RaiseStopped(new FileBulkOperationPreparationStopEventArgs { ErrorException = e });
        }
        finally
        {
            // Cleared on every exit path after Stopped has run, so handlers still see IsRunning as
            // true.
            _isRunning = false;
        }
    }

    /// <summary>
    /// Does nothing when idle. Otherwise it aborts the worker, which reports IsCancelled if it is
    /// still inside its try block.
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

    public FileBulkOperationType? OperationType { get { return FileBulkOperationType.Delete; } }

    #endregion
}
