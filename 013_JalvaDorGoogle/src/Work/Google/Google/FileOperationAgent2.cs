/*
 * Copies one cloud storage object to another on a background thread, choosing between a direct
 * object copy and a full rebuild by a separate FileOperationAgent. Start launches Execute with the
 * current parameters. Execute compares the parent buckets' location and storage class, tries
 * CopyFromObject when they match, and falls back to the rebuild agent when they differ or the
 * service rejects the source as its own destination. Progress and the outcome go out through
 * ProgressChanged and Stopped, including events forwarded from the rebuild agent, while the
 * volatile isRunning flag guards against overlapping runs and Cancel aborts the worker thread.
 */
using System;
using System.Threading;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Contracts.FileSystem;
using System.ComponentModel.Composition;
using System.Net;

/// <summary>
/// Both [Import] fields must be satisfied through composition before Start is called;
/// fileSystemService is used on the worker thread, and compositionService is resolved only when the
/// rebuild path is taken.
/// </summary>
internal sealed class FileOperationAgent2 : IFileOperationAgent
{
    /// <summary>
    /// Operation parameters.
    /// </summary>
    private FileOperationParameters parameters;

    /// <summary>
    /// Google File System Service.
    /// </summary>
    [Import]
    private IGoogleFileSystemService fileSystemService;

    /// <summary>
    /// Indicates whether the agent is running.
    /// </summary>
    private volatile bool isRunning;

    /// <summary>
    /// The thread, which runs the operation.
    /// </summary>
    private Thread thread;

    /// <summary>
    /// Composition service factory.
    /// </summary>
    [Import]
    private Lazy<IComponentCompositionService> compositionService;

    /// <summary>
    /// Operation Stopped event.
    /// </summary>
    private EventHandler<FileOperationStopEventArgs> stopped;

    /// <summary>
    /// Copy Progress Changed event.
    /// </summary>
    private EventHandler<FileOperationProgressChangeEventArgs> progressChanged;

    /// <summary>
    /// Gets the operation parameters.
    /// </summary>
    public FileOperationParameters Parameters
    {
        get
        {
            return parameters;
        }
        // Start hands the current value to the worker thread and Execute works only with that
        // object, so assigning new parameters later does not change a run already in progress.
        set
        {
            parameters = value;
        }
    }

    /// <summary>
    /// Control object.
    /// </summary>
    private static readonly object SyncRoot = new object();

    /// <summary>
    /// Starts the agent.
    /// </summary>
    public void Start()
    {
        // A new run is refused until Execute's finally block has cleared isRunning from the
        // previous one.
        if (Parameters == null || IsRunning)
        {
            throw new InvalidOperationException();
        }

        // The flag is set before the thread exists, so a second Start call made right afterwards
        // already sees the agent as running.
        isRunning = true;

        try
        {
            lock (this)
            {
                thread = new Thread(Execute) { IsBackground = true };
                thread.Start(Parameters);
            }
        }
        catch (Exception ex)
        {
            // Only failures in creating or starting the thread reach here; errors inside the
            // operation are reported by Execute itself.
            isRunning = false;
            OnStopped(new FileOperationStopEventArgs() { Reason = FileOperationStopReason.Failure, Exception = ex });
        }
    }

    /// <summary>
    /// Start applyment.
    /// </summary>
    /// <param name="obj">Operation parameter</param>
    private void Execute(object obj)
    {
        isRunning = true;
        FileOperationParameters opt;
        bool needApply = false;

        try
        {
            opt = (FileOperationParameters)obj;

            var srcProvider = fileSystemService.GetProvider(opt.SourceLocation.Project);
            var dstProvider = fileSystemService.GetProvider(opt.TargetLocation.Project);

            // When the parent buckets differ in location or storage class, the direct copy is
            // skipped and the rebuild agent does the work instead.
            needApply = IsRebuildRequired(srcProvider, opt.SourceLocation.FileSystemNodeID, dstProvider, opt.TargetLocation.FileSystemNodeID);

            if (!needApply)
            {
                CloudObject dstObj;
                CloudObject srcObj;
                IFileSystemNode srcNode;

                try
                {
                    dstObj = dstProvider.GetObjectReference(opt.TargetLocation.FileSystemNodeID);

                    srcObj = srcProvider.GetObjectReference(opt.SourceLocation.FileSystemNodeID);
                    // The source node is loaded with name and size only; its content type is
                    // applied to the destination before the copy, and its size feeds the final
                    // progress report.
                    srcNode = srcProvider.GetNodeByID(opt.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Name | FileSystemNodeProperties.Size);

                    dstObj.Properties.ContentType = srcNode.ContentType;
                    dstObj.CopyFromObject(srcObj.Uri, null, null, null, null);

                    // ACLs are copied only when the annotation is present and both objects are in
                    // the same bucket; the 50 percent report marks the copy as done before the ACL
                    // step.
                    if (opt.Annotations.ContainsKey(GoogleFileOperationAnnotations.PreserveAcl) && srcObj.Bucket.Name == dstObj.Bucket.Name)
                    {
                        OnProgressChanged(new FileOperationProgressChangeEventArgs() { CompletionPercentage = 50 });

                        var acl = srcObj.GetAcl();
                        dstObj.SetAcl(acl);
                    }

                    // The whole source size is reported in one step, followed by Success; this
                    // path raises no other byte-level progress.
                    OnProgressChanged(new FileOperationProgressChangeEventArgs() { BytesTransferred = (Int64)srcNode.Size, CompletionPercentage = 100 });
                    OnStopped(new FileOperationStopEventArgs() { Reason = FileOperationStopReason.Success });
                }
                catch (StorageException ex)
                {
                    // Only a 400 invalidRequest error whose InvalidUriParameter detail starts with
                    // "Source object used as destination" switches to the rebuild path; any other
                    // storage error is rethrown to the outer StorageException handler and reported
                    // as a failure.
                    if (ex.RequestInformation != null &&
                        ex.RequestInformation.HttpStatusCode == 400 &&
                        ex.RequestInformation.ExtendedErrorInformation != null &&
                        ex.RequestInformation.ExtendedErrorInformation.ErrorCode == "invalidRequest" &&
                        ex.RequestInformation.ExtendedErrorInformation.AdditionalDetails != null)
                    {
                        string invalidReason;

                        if (ex.RequestInformation.ExtendedErrorInformation.AdditionalDetails.TryGetValue("InvalidUriParameter", out invalidReason) &&
                            invalidReason != null &&
                            invalidReason.StartsWith("Source object used as destination"))
                        {
                            needApply = true;
                        }
                        else
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            if (needApply)
            {
                // SyncRoot is static, so creating and running rebuild agents is serialized across
                // all instances of this class.
                lock (SyncRoot)
                {
                    StartRebuildAgent(opt);
                }
            }
        }
        catch (ThreadAbortException)
        {
            // Once the rebuild path has been chosen, an abort raises no Cancel from here. The
            // runtime rethrows ThreadAbortException after this block, but the finally block still
            // clears isRunning.
            if (!needApply)
            {
                OnStopped(new FileOperationStopEventArgs() { Reason = FileOperationStopReason.Cancel });
            }
        }
        catch (StorageException ex)
        {
            // Storage errors, including those rethrown from the copy path, are wrapped in a new
            // Exception whose message comes from GetExtendedErrorInformationIfStatusCode for
            // NotFound and Forbidden, with the original kept as the inner exception.
            OnStopped(new FileOperationStopEventArgs()
            {
                Reason = FileOperationStopReason.Failure,
                Exception = new Exception(ex.GetExtendedErrorInformationIfStatusCode(HttpStatusCode.NotFound, HttpStatusCode.Forbidden), ex)
            });
        }
        catch (Exception ex)
        {
            OnStopped(new FileOperationStopEventArgs() { Reason = FileOperationStopReason.Failure, Exception = ex });
        }
        finally
        {
            // The flag is cleared after any Stopped event, so Stopped handlers still see IsRunning
            // as true, and a new Start is accepted only from this point.
            isRunning = false;
        }
    }

    /// <summary>
    /// Determines whether run of the <see cref="FileOperationAgent"/> is required.
    /// </summary>
    /// <param name="srcProvider">Source provider.</param>
    /// <param name="srcNodeID">Source node ID.</param>
    /// <param name="dstProvider">Destination provider.</param>
    /// <param name="dstNodeID">Destination node id.</param>
    private bool IsRebuildRequired(IGoogleFileSystemProvider srcProvider, string srcNodeID, IGoogleFileSystemProvider dstProvider, string dstNodeID)
    {
        // Only location and storage class are requested for the parent buckets, because those are
        // the only values compared.
        var properties = GoogleFileSystemNodeProperties.BucketLocation | GoogleFileSystemNodeProperties.BucketStorageClass;
        var srcBucket = srcProvider.GetNodeByID(srcProvider.GetParentBucketID(srcNodeID), FileSystemNodeProperties.Default, properties);
        var dstBucket = dstProvider.GetNodeByID(dstProvider.GetParentBucketID(dstNodeID), FileSystemNodeProperties.Default, properties);

        // If either bucket is missing, the direct copy is attempted and any error it raises goes
        // through Execute's handlers.
        if (srcBucket == null || dstBucket == null)
        {
            return false;
        }

        // Example: two buckets with the same location but different storage classes fail this
        // test, so the method returns true and the rebuild agent is used.
        if (srcBucket.BucketLocation.Location == dstBucket.BucketLocation.Location && srcBucket.BucketStorageClass.StorageClass == dstBucket.BucketStorageClass.StorageClass)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Initializes and starts the rebuild file operation agent.
    /// </summary>
    /// <param name="parameters">Operation parameters.</param>
    private void StartRebuildAgent(FileOperationParameters parameters)
    {
        // The rebuild agent gets the same parameters object, has its events routed through this
        // agent's handlers, and has its imports satisfied before Run is called.
        var agent = new FileOperationAgent();
        agent.Parameters = parameters;
        agent.ProgressChanged += RebuildAgent_ProgressChanged;
        agent.Stopped += RebuildAgent_Stopped;
        compositionService.Value.SatisfyImportsOnce(agent);
        agent.Run();
    }

    /// <summary>
    /// Copy Progress Changed event.
    /// </summary>
    private void OnProgressChanged(FileOperationProgressChangeEventArgs e)
    {
        // The null-conditional invoke reads the delegate field once, so a concurrent unsubscribe
        // cannot lead to a call on null.
        progressChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Operation Stopped event.
    /// </summary>
    private void OnStopped(FileOperationStopEventArgs args)
    {
        stopped?.Invoke(this, args);
    }

    /// <summary>
    /// Copy Progress Changed event.
    /// </summary>
    public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged
    {
        // Combine builds a new delegate from a snapshot, and CompareExchange installs it only if
        // the field still holds that snapshot; otherwise the loop retries with the value another
        // thread stored.
        add
        {
            EventHandler<FileOperationProgressChangeEventArgs> initialHandler = this.progressChanged;
            EventHandler<FileOperationProgressChangeEventArgs> comparandHandler;
            do
            {
                comparandHandler = initialHandler;
                EventHandler<FileOperationProgressChangeEventArgs> newHandler = (EventHandler<FileOperationProgressChangeEventArgs>)Delegate.Combine(comparandHandler, value);
                initialHandler = System.Threading.Interlocked.CompareExchange(ref this.progressChanged, newHandler, comparandHandler);
            }
            while (initialHandler != comparandHandler);
        }
        // Removal uses the same retry loop; Delegate.Remove leaves the list unchanged when the
        // handler is not subscribed.
        remove
        {
            EventHandler<FileOperationProgressChangeEventArgs> initialHandler = this.progressChanged;
            EventHandler<FileOperationProgressChangeEventArgs> comparandHandler;
            do
            {
                comparandHandler = initialHandler;
                EventHandler<FileOperationProgressChangeEventArgs> newHandler = (EventHandler<FileOperationProgressChangeEventArgs>)Delegate.Remove(comparandHandler, value);
                initialHandler = System.Threading.Interlocked.CompareExchange(ref this.progressChanged, newHandler, comparandHandler);
            }
            while (initialHandler != comparandHandler);
        }
    }
    /// <summary>
    /// The rebuild agent's five progress values are copied into a new args object and re-raised, so
    /// subscribers see this agent as the sender.
    /// </summary>
    private void RebuildAgent_ProgressChanged(object sender, FileOperationProgressChangeEventArgs e)
    {
        OnProgressChanged(new FileOperationProgressChangeEventArgs()
        {
            BytesTransferred = e.BytesTransferred,
            CompletionPercentage = e.CompletionPercentage,
            Speed = e.Speed,
            TimeRemaining = e.TimeRemaining,
            TotalBytes = e.TotalBytes
        });
    }

    /// <summary>
    /// Cancels the agent work.
    /// </summary>
    public void Cancel()
    {
        // Cancel does nothing when no run is active; otherwise the abort surfaces in Execute as
        // ThreadAbortException.
        if (!IsRunning) return;

        lock (this)
        {
            thread.Abort();
        }
    }

    /// <summary>
    /// Gets a flag, indicating whether the agent is running.
    /// </summary>
    public bool IsRunning
    {
        get { return isRunning; }
    }

    /// <summary>
    /// Operation Stopped event.
    /// </summary>
    public event EventHandler<FileOperationStopEventArgs> Stopped
    {
        add
        {
            EventHandler<FileOperationStopEventArgs> initialHandler = this.stopped;
            EventHandler<FileOperationStopEventArgs> comparandHandler;
            do
            {
                comparandHandler = initialHandler;
                EventHandler<FileOperationStopEventArgs> newHandler = (EventHandler<FileOperationStopEventArgs>)Delegate.Combine(comparandHandler, value);
                initialHandler = System.Threading.Interlocked.CompareExchange(ref this.stopped, newHandler, comparandHandler);
            }
            while (initialHandler != comparandHandler);
        }
        remove
        {
            EventHandler<FileOperationStopEventArgs> initialHandler = this.stopped;
            EventHandler<FileOperationStopEventArgs> comparandHandler;
            do
            {
                comparandHandler = initialHandler;
                EventHandler<FileOperationStopEventArgs> newHandler = (EventHandler<FileOperationStopEventArgs>)Delegate.Remove(comparandHandler, value);
                initialHandler = System.Threading.Interlocked.CompareExchange(ref this.stopped, newHandler, comparandHandler);
            }
            while (initialHandler != comparandHandler);
        }
    }
    /// <summary>
    /// The rebuild agent's stop reports, with their reason, operation and exception, are re-raised
    /// as this agent's own Stopped event.
    /// </summary>
    private void RebuildAgent_Stopped(object sender, FileOperationStopEventArgs e)
    {
        OnStopped(new FileOperationStopEventArgs()
        {
            Reason = e.Reason,
            Operation = e.Operation,
            Exception = e.Exception
        });
    }
}
