/*
 * Offers a file-operation agent through composition and runs a single upload from a source file
 * provider to an FTP target on a background thread. The factory accepts only delete requests whose
 * source project the FTP connection service considers valid, and hands out a DeleteOperationAgent
 * with its imports satisfied and its parameters set. FileOperationAgent needs Parameters set
 * before Start, which launches Worker. Worker opens the source stream, counts bytes as PutFile
 * reads them, reports progress through a speed-measurement autoprober, and raises Stopped. Cancel
 * aborts the thread; after a failure or abort the target node is deleted and the FTP client is
 * handed back to its provider.
 */
using System;
using System.IO;
using System.Threading;
using System.ComponentModel.Composition;
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.FileSystem;
using JalvaDor.Framework.IO;
using Gapotchenko.FX.Threading.Async;
using Rebex.Net;

[Export(typeof(IFileOperationAgentFactory))]
internal sealed class FileOperationAgentFactory : IFileOperationAgentFactory
{
    #region Construction

    [Import]
    private IComponentCompositionService m_ComponentCompositionService;

    [Import]
    private IFtpConnectionService m_ConnectionService;

    #endregion

    #region IFileOperationAgentFactory Members

    public int Priority
    {
        get { return 0; }
    }

    /// <summary>
    /// Leaves agent null and returns false when the request is unsupported; otherwise imports are
    /// filled by SatisfyImportsOnce before Parameters is assigned.
    /// </summary>
    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
    {
        agent = null;

        // Check if parameters are supported.
        if (!AreParametersSupported(parameters))
            return false;

        // Create FTP file operation agent.
        var result = new DeleteOperationAgent();

        // Assign construction parameters.
        m_ComponentCompositionService.SatisfyImportsOnce(result);

        // Assign parameters.
        result.Parameters = parameters;

        agent = result;
        return true;
    }

    /// <summary>
    /// Checks are applied in order: null parameters, then operation type Delete, then whether the
    /// FTP service accepts the source project.
    /// </summary>
    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        if (parameters == null)
            return false;

        // We support only deletions.
        if (parameters.OperationType != FileOperationType.Delete)
            return false;

        // Projects should be valid for the FTP service.
        var project = parameters.SourceLocation.Project;
        if (!m_ConnectionService.IsProjectValid(project))
            return false;

        return true;
    }

    #endregion
}

internal sealed class FileOperationAgent : IFileOperationAgent
{
    #region Parameters

    private FileOperationParameters m_Parameters;

    public FileOperationParameters Parameters
    {
        get { return m_Parameters; }
        set { m_Parameters = value; }
    }

    #endregion

    #region Infrastructure

    [Import]
    private IFtpFileSystemService m_FtpFileSystemService;

    [Import]
    private IFileSystemProviderService m_FileSystemProviderService;

    /// <summary>
    /// Volatile because Start and Worker write it while IsRunning and Cancel read it from other
    /// threads.
    /// </summary>
    private volatile bool m_IsRunning;

    private Thread m_WorkingThread;

    [Import]
    private ISpeedMeasurementService m_SpeedMeasurementService;

    #endregion

    #region IFileOperationAgent Members

    /// <summary>
    /// Throws when Parameters is missing or a run is active. Because the flag is set before the
    /// thread starts, a second Start fails at once; a failure to create or start the thread resets
    /// the flag and raises Stopped with Failure instead of throwing.
    /// </summary>
    public void Start()
    {
        if (Parameters == null || IsRunning)
            throw new InvalidOperationException();

        m_IsRunning = true;

        try
        {
            m_WorkingThread = new Thread(Worker) { IsBackground = true };
            m_WorkingThread.SetApartmentState(ApartmentState.STA);

            // Cancel locks on the same instance, so Abort cannot interleave with starting the
            // thread.
            lock (this)
            {
                m_WorkingThread.Start(Parameters);
            }
        }
        catch (Exception ex)
        {
            m_IsRunning = false;

            OnStopped(new FileOperationStopEventArgs
            {
                Reason = FileOperationStopReason.Failure,
                Exception = ex
            });
        }
    }

    // ReSharper disable once FunctionComplexityOverflow
    // ReSharper disable once CognitiveComplexity
    private void Worker(object param)
    {
        // Declared before the try so catch and finally can see how far the run got; failed
        // triggers deletion of the target, and aborted is passed on to RevokeClient.
        IFileSystemProvider sourceProvider = null;
        IFtpFileSystemProvider targetProvider = null;
        ISpeedMeasurementAgent speedMeasurementAgent = null;
        IFtp targetClient = null;
        bool failed = false;
        bool aborted = false;

        var parameters = (FileOperationParameters)param;

        m_IsRunning = true;

        try
        {
            // PutFile gets the parsed path, while cleanup deletes using the raw node ID.
            var targetFtpNodeID = FileNodeInfo.Parse(parameters.TargetLocation.FileSystemNodeID).GetPath();

            // Get copy source information.
            sourceProvider = m_FileSystemProviderService.GetProvider(parameters.SourceLocation.Project, parameters.SourceLocation.ServiceName);
            targetProvider = m_FtpFileSystemService.GetProvider(parameters.TargetLocation.Project);

            var readingSupport = AsyncBridge.RunSynchronously(ct => sourceProvider.GetFileReadingSupportInfoAsync(parameters.SourceLocation.FileSystemNodeID, ct));

            // The block size has a floor of 4096: a hint of 1024 gives 4096, a hint of 65536 gives
            // 65536, and no hint gives 4096.
            int readingBlockSize = readingSupport.ReadBlockSizeHint.HasValue
                ? Math.Max(readingSupport.ReadBlockSizeHint.Value, 4096)
                : 4096;

            long totallyReadFileBytes = 0;
            // The read callback and the prober getter share this counter; the lock keeps 64-bit
            // reads and writes whole.
            object totallyReadFileBytesLock = new object();

            // FileSize must be known, because .Value throws on null and sends the run into the
            // failure path.
            speedMeasurementAgent = m_SpeedMeasurementService.GetSpeedMeasurementAgent(readingSupport.FileSize.Value);

            // The getter supplies the running byte total; each sample becomes a ProgressChanged
            // event, with an unknown percentage reported as 0.
            speedMeasurementAgent.StartAutoprober(() =>
            {
                lock (totallyReadFileBytesLock)
                    return totallyReadFileBytes;
            }, data =>
            {
                OnProgressChanged(new FileOperationProgressChangeEventArgs
                {
                    BytesTransferred = data.DeltaBytes,
                    CompletionPercentage = data.CompletionPercentage ?? 0,
                    Speed = data.AverageSpeedBps,
                    TimeRemaining = data.TimeLeft
                });
            });

            // The client is returned through RevokeClient in finally, whatever the outcome.
            targetClient = targetProvider.AquireClient();

            var readingParameters = new FileReadingParameters
            {
                FileNodeID = parameters.SourceLocation.FileSystemNodeID,
                StreamLengthHint = readingSupport.FileSize,
            };

            var sourceStream = AsyncBridge.RunSynchronously(ct => sourceProvider.OpenFileForReadingAsync(readingParameters, ct));

            using (var targetStream = new StreamWithCallback(new BufferedStream(sourceStream, readingBlockSize), true))
            {
                // PutFile reads through this wrapper, so every block it pulls adds num to the
                // total seen by the prober.
                targetStream.ReadCallback = (buffer, offset, count, num) =>
                {
                    lock (totallyReadFileBytesLock)
                        totallyReadFileBytes += num;
                };

                targetClient.PutFile(targetStream, targetFtpNodeID);
            }

            // Reports the full size and 100% once the upload returns.
            OnProgressChanged(new FileOperationProgressChangeEventArgs
            {
                BytesTransferred = readingSupport.FileSize.Value,
                CompletionPercentage = 100,
            });

            OnStopped(new FileOperationStopEventArgs
            {
                Reason = FileOperationStopReason.Success
            });
        }
        catch (ThreadAbortException)
        {
            // Raised by Cancel's Thread.Abort; both flags are set, so the target is deleted and
            // the client is revoked as aborted.
            aborted = true;
            failed = true;

            if (speedMeasurementAgent != null && speedMeasurementAgent.IsAutoproberRunning)
                speedMeasurementAgent.CancelAutoprober();

            OnStopped(new FileOperationStopEventArgs()
            {
                Reason = FileOperationStopReason.Cancel
            });
        }
        catch (Exception ex)
        {
            failed = true;

            if (speedMeasurementAgent != null && speedMeasurementAgent.IsAutoproberRunning)
                speedMeasurementAgent.CancelAutoprober();

            // Annotations carry the provider and client, either of which may still be null if the
            // failure came earlier.
            var tag = new Annotations();
            tag.SetAnnotation("targetProvider", targetProvider);
            tag.SetAnnotation("targetClient", targetClient);

            OnStopped(new FileOperationStopEventArgs()
            {
                Reason = FileOperationStopReason.Failure,
                Exception = ex,
                Tag = tag,
            });
        }
        finally
        {
            // Removes the partial upload; errors are swallowed so that revoking the client and
            // clearing the flag still happen.
            if (failed && targetProvider != null)
            {
                try
                {
                    targetProvider.Delete(parameters.TargetLocation.FileSystemNodeID);
                }
                catch
                {
                }
            }

            if (targetProvider != null && targetClient != null)
                targetProvider.RevokeClient(targetClient, aborted);

            // Cleared last, so IsRunning stays true until cleanup is finished.
            m_IsRunning = false;
        }
    }

    private void OnProgressChanged(FileOperationProgressChangeEventArgs e)
    {
        // Copying the delegate to a local prevents a race with unsubscription between the null
        // check and the call; handlers run on the worker thread.
        var handler = ProgressChanged;
        
        if (handler != null)
            handler(this, e);
    }

    private void OnStopped(FileOperationStopEventArgs e)
    {
        var handler = Stopped;

        if (handler != null)
            handler(this, e);
    }

    /// <summary>
    /// Does nothing when idle; otherwise Abort surfaces in Worker as ThreadAbortException and leads
    /// to the Cancel stop reason.
    /// </summary>
    public void Cancel()
    {
        if (!IsRunning)
            return;

        lock (this)
        {
            m_WorkingThread.Abort();
        }
    }

    public bool IsRunning
    {
        get { return m_IsRunning; }
    }

    public event EventHandler<FileOperationStopEventArgs> Stopped;

    public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;

    #endregion
}
