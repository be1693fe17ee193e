using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Contracts.Files;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.Operations;

/// <summary>
/// Prepares a one-item rename operation on a background thread and reports the outcome through the
/// Stopped event. Start checks that no run is active and that parameters are set, then launches
/// Prepare with those parameters. Prepare turns the source and target node IDs into a single Move
/// within one project and service, then raises Stopped with the result, a cancel flag or the caught
/// exception. Cancel aborts the worker thread, while the volatile running flag and locks on the
/// instance coordinate callers with the worker.
/// </summary>
internal sealed class RenameFileListBuilder : IRenameFileListBuilder, IFileBulkOperationPreparationAgent
{
    #region fields

    /// <summary>
    /// The params.
    /// </summary>
    private RenameFileListBuilderParameters _params;

    /// <summary>
    /// The job thread.
    /// </summary>
    private System.Threading.Thread _jobThread;

    /// <summary>
    /// The is-running flag
    /// </summary>
    private volatile bool _isRunning;

    /// <summary>
    /// Service property.
    /// </summary>
    [Import]
    private ILocalFileSystemService _serviceProperty;

    /// <summary>
    /// The stopped event.
    /// </summary>
    private EventHandler<FileBulkOperationPreparationStopEventArgs> _stoppedEvent;

    #endregion

    /// <inheritdoc/>
    public RenameFileListBuilderParameters Parameters
    {
        get { return this._params; }
        set { this._params = value; }
    }

    /// <inheritdoc/>
    public void Start()
    {
        // Only one preparation may run per instance, and a run needs parameters; either violation
        // throws InvalidOperationException.
        if (this.IsRunning || this.Parameters == null)
        {
            throw new InvalidOperationException();
        }

        // The flag is raised before the thread starts, so a Cancel or second Start issued right
        // after this call already sees the builder as running.
        this._isRunning = true;
        // This lock pairs with the one in Cancel, so Cancel does not read _jobThread while it is
        // being assigned.
        lock (this)
        {
            this._jobThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.Prepare));
            // The parameters are passed to the thread as they are now, so reassigning Parameters
            // afterwards does not change this run.
            this._jobThread.Start(this.Parameters);
        }
    }

    /// <summary>
    /// Runs on the worker thread; the finally clears the running flag only after Stopped handlers
    /// return, so IsRunning still reads true inside a handler and a Start called from a handler
    /// throws.
    /// </summary>
    private void Prepare(object p)
    {
        this._isRunning = true;

        try
        {
            var parameters = (RenameFileListBuilderParameters)p;

            var result = new FileBulkOperationParameters()
            {
                OperationType = FileBulkOperationType.Rename,
                SourceProject = parameters.Project,
                SourceServiceName = parameters.ServiceName,
                TargetProject = parameters.Project,
                TargetServiceName = parameters.ServiceName
            };

            this._serviceProperty.GetProvider();
            var operationItems = new List<FileOperationParameters>(1)
            {
                new FileOperationParameters()
                {
                    // A rename is expressed as a Move from the source node ID to the target node
                    // ID within the same project and service.
                    OperationType = FileOperationType.Move,
                    SourceLocation = new FileOperationLocation()
                    {
                        Project = parameters.Project,
                        ServiceName = parameters.ServiceName,
                        FileSystemNodeID = parameters.SourceFileNodeID
                    },
                    TargetLocation = new FileOperationLocation()
                    {
                        Project = parameters.Project,
                        ServiceName = parameters.ServiceName,
                        FileSystemNodeID = parameters.TargetFileNodeID
                    }
                }
            };

            result.OperationItems = operationItems.ToArray();
            this.OnStopped(new FileBulkOperationPreparationStopEventArgs() { Result = result });
            return;
        }
        catch (System.Threading.ThreadAbortException)
        {
            // An abort from Cancel lands here and is reported as cancelled rather than as an
            // error, so listeners can tell the two apart.
            this.OnStopped(new FileBulkOperationPreparationStopEventArgs() { IsCancelled = true });
            return;
        }
        catch (Exception ex)
        {
            this.OnStopped(new FileBulkOperationPreparationStopEventArgs() { ErrorException = ex });
            return;
        }
        finally
        {
            this._isRunning = false;
        }
    }

    /// <inheritdoc/>
    public void Cancel()
    {
        // Cancelling when nothing is running does nothing, so callers need not check IsRunning
        // first.
        if (!this.IsRunning)
        {
            return;
        }

        lock (this)
        {
            // The abort surfaces inside Prepare as ThreadAbortException, which then raises Stopped
            // with IsCancelled set.
            this._jobThread.Abort();
        }
    }

    /// <inheritdoc/>
    public bool IsRunning
    {
        get { return this._isRunning; }
    }

    private void OnStopped(FileBulkOperationPreparationStopEventArgs e)
    {
        if (this._stoppedEvent != null)
        {
            // Handlers run on the worker thread, not on the thread that called Start.
            this._stoppedEvent.Invoke(this, e);
        }
    }

    /// <inheritdoc/>
    public event System.EventHandler<FileBulkOperationPreparationStopEventArgs> Stopped
    {
        add
        {
            // The handler is added without a lock: a combined delegate is built from the current
            // value and published only if no other thread changed the field meanwhile, otherwise
            // the loop retries with the newer value.
            System.EventHandler<FileBulkOperationPreparationStopEventArgs> before = this._stoppedEvent;
            System.EventHandler<FileBulkOperationPreparationStopEventArgs> comparand;
            do
            {
                comparand = before;
                var after = (System.EventHandler<FileBulkOperationPreparationStopEventArgs>)System.Delegate.Combine(comparand, value);
                before = System.Threading.Interlocked.CompareExchange<System.EventHandler<FileBulkOperationPreparationStopEventArgs>>(
                    ref this._stoppedEvent,
                    after,
                    comparand);
            }
            while (!object.ReferenceEquals(before, comparand));
        }
        remove
        {
            // Uses the same compare-and-swap loop as add, with Delegate.Remove building the new
            // value.
            System.EventHandler<FileBulkOperationPreparationStopEventArgs> before = this._stoppedEvent;
            System.EventHandler<FileBulkOperationPreparationStopEventArgs> comparand;
            do
            {
                comparand = before;
                var after = (System.EventHandler<FileBulkOperationPreparationStopEventArgs>)System.Delegate.Remove(comparand, value);
                before = System.Threading.Interlocked.CompareExchange<System.EventHandler<FileBulkOperationPreparationStopEventArgs>>(
                    ref this._stoppedEvent,
                    after,
                    comparand);
            }
            while (!object.ReferenceEquals(before, comparand));
        }
    }

    /// <inheritdoc/>
    public event System.EventHandler<RenameFileListBuilderConfirmationEventArgs> ConfirmationRequired
    {
        // Subscriptions are discarded, and nothing in this class raises the event.
        add { }
        remove { }
    }

    /// <inheritdoc/>
    public FileBulkOperationType? OperationType
    {
        // Reports Rename at all times, even before any parameters are set.
        get { return FileBulkOperationType.Rename; }
    }
}
