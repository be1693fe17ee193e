/*
 * Copies one file from a source file system provider into a Google storage object by resumable
 * upload, either on a background STA thread (Start) or on the caller's thread (Run). Both entry
 * points pass Parameters into the private Run. It resolves the source and target providers, opens
 * the source stream, feeds bytes read into a speed-measurement autoprober and loops until the
 * upload succeeds. Transient storage errors switch the loop to a wait-and-query step that resumes
 * from the offset the server reports. _running blocks a second start, and success, cancellation
 * and failure are each reported through Stopped.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading;
using JalvaDor.Contracts.Data.Statistics.SpeedMeasurement;
using JalvaDor.Contracts.Files.ContentType;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Framework.IO;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Contracts.FileSystem;
using Gapotchenko.FX.Threading.Async;

internal sealed partial class FileOperationAgent : IFileOperationAgent
{
  public FileOperationParameters Parameters
  {
    get
    {
      return this._parameters;
    }
    set
    {
      this._parameters = value;
    }
  }

  public void Start()
  {
    // Parameters must be set and the agent must be idle; _running is set before the thread exists,
    // so a second Start call in between already fails.
    if (Parameters == null || IsRunning)
      throw new InvalidOperationException();

    _running = true;

    try
    {
      _thread = new Thread(new ParameterizedThreadStart(Run)) { IsBackground = true };
      _thread.SetApartmentState(ApartmentState.STA);

      // Start runs under the same lock Cancel takes, so Cancel cannot abort the thread while Start
      // is still launching it.
      lock (this)
        _thread.Start(Parameters);
    }
    catch (Exception ex)
    {
      // If creating or starting the thread fails, the flag is rolled back so the agent can start
      // again, and the failure goes to Stopped rather than being thrown.
      _running = false;
      OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Failure, Exception = ex });
    }
  }

  public void Run()
  {
    if (Parameters == null || IsRunning)
      throw new InvalidOperationException();

    _running = true;

    try
    {
      // The private Run reports its own outcomes, so these catches only see exceptions that escape
      // it.
      Run((object)Parameters);
    }
    catch (ThreadAbortException)
    { }
    catch (Exception ex)
    {
      _running = false;
      OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Failure, Exception = ex });
    }
  }

  private void Run(object parameters)
  {
    ISpeedMeasurementAgent speedMeasurementAgent = null;

    _running = true;

    try
    {
      var fileOperationParameters = (FileOperationParameters)parameters;

      IFileSystemProvider sourceFileSystemProvider = _fileSystemProviderService.GetProvider(fileOperationParameters.SourceLocation.Project, fileOperationParameters.SourceLocation.ServiceName);
      IGoogleFileSystemProvider destingationFileSystemProvider = _googleFileSystemService.GetProvider(fileOperationParameters.TargetLocation.Project);

      // FileSize must have a value, since it is read with .Value for the speed agent, the upload
      // calls and the final progress event.
      var copySourceInfo = AsyncBridge.RunSynchronously(cancellationToken => GetReadingSupportInfoAsync(sourceFileSystemProvider, fileOperationParameters, cancellationToken));

      // progress is the byte offset shared by the read callback, the retry step and the
      // autoprober, which polls it through the lambda.
      long progress = 0L;
      object progressSync = new object();

      speedMeasurementAgent = _speedMeasurementService.GetSpeedMeasurementAgent(copySourceInfo.FileSize.Value);
      speedMeasurementAgent.StartAutoprober(() => progress, OnSpeedMeasured);

      // A content type supplied by the source wins; only when it is null is one detected from the
      // source node's name.
      string contentType = copySourceInfo.ContentType
        ?? _fileContentTypeDetectionService.DetectContentType
          ( sourceFileSystemProvider.GetNodeByID(fileOperationParameters.SourceLocation.FileSystemNodeID, FileSystemNodeProperties.Name).Name );

      string targetID = destingationFileSystemProvider.NormalizeID(fileOperationParameters.TargetLocation.FileSystemNodeID);
      var targetObj = destingationFileSystemProvider.GetObjectReference(targetID);
      targetObj.Properties.ContentType = contentType;

      using (var fileStream = AsyncBridge.RunSynchronously(cancellationToken => OpenSourceStreamAsync(sourceFileSystemProvider, fileOperationParameters, cancellationToken)))
      {
        // The upload URL is created once and reused on every retry, so a resumed attempt continues
        // the same server-side upload.
        var uploadUrl = targetObj.InitiateResumableUpload();
        bool success = false;
        bool retry = false;
        int delayFactor = 0;
        long retryStart = 0L;

        while (!success)
        {
          try
          {
            if (!retry)
            {
              using (var ufs = new StreamWithCallback(fileStream, false))
              {
                // The callback stores the bytesRead it receives as progress and updates the
                // autoprober only when that value changed.
                ufs.ReadCallback = (bytes, index, count, bytesRead) =>
                {
                  bool progressUpdated = false;
                  lock (progressSync)
                  {
                    if (progress != bytesRead)
                      progressUpdated = true;

                    progress = bytesRead;
                  }

                  if (progressUpdated)
                    speedMeasurementAgent.UpdateAutoprober();
                };

                // Before each attempt, progress is reset to the resume offset: 0 on the first
                // pass, or the server-reported offset after a retry.
                bool positionUpdated = false;
                lock (progressSync)
                {
                  if (progress != retryStart)
                    positionUpdated = true;

                  progress = retryStart;
                }

                if (positionUpdated)
                  speedMeasurementAgent.UpdateAutoprober();

                ufs.Position = retryStart;
                // Offset 0 starts the upload from the beginning; any other offset resumes it from
                // that byte.
                if (retryStart == 0L)
                {
                  targetObj.ResumableUploadFromStream(ufs, uploadUrl, copySourceInfo.FileSize.Value);
                }
                else
                {
                  targetObj.ResumeUploadFromStream(ufs, uploadUrl, retryStart, copySourceInfo.FileSize.Value);
                }

                success = true;
              }
            }
            else
            {
              retry = false;

              // exponential backoff
              var rand = new Random();
              // The delay is 2^delayFactor seconds plus up to 999 ms of random jitter; with
              // delayFactor 0 the wait is 1000 to 1999 ms.
              var nDelay = Convert.ToInt32(Math.Pow(2, delayFactor))*1000 + rand.Next(0, 1000);

              if (delayFactor < 5)
              {
                delayFactor++;
              }

              Thread.Sleep(nDelay);

              // The server reports how many bytes it holds; the next pass seeks the stream there
              // and resumes.
              retryStart = targetObj.GetResumableUploadStatus(uploadUrl, copySourceInfo.FileSize.Value);
              delayFactor = 0;
            }
          }
          catch (StorageException exception)
          {
              // An inner IOException, status code -1 or any code in retryCodes triggers a retry;
              // any other storage error is rethrown to the outer StorageException handler.
              if ((exception.InnerException is System.IO.IOException) || exception.RequestInformation.HttpStatusCode == -1 ||
               retryCodes.Any(r => exception.RequestInformation.HttpStatusCode == (int)r))
            {            
              retry = true;
            }
            else
            {
              throw;
            }
          }
        }
      }

      // The only progress event is raised after the upload completes and reports the full size at
      // 100 percent.
      OnProgressChanged(new FileOperationProgressChangeEventArgs
      {
        BytesTransferred = copySourceInfo.FileSize.Value,
        CompletionPercentage = 100,
      });

      OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Success });
    }
    catch (ThreadAbortException)
    {
      // Cancel aborts the worker thread, which lands here; the autoprober is stopped and the
      // reason is Cancel.
      if (speedMeasurementAgent != null && speedMeasurementAgent.IsAutoproberRunning)
        speedMeasurementAgent.CancelAutoprober();

      OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Cancel });
    }
    catch (StorageException exception)
    {
      var fosea = new FileOperationStopEventArgs();
      fosea.Reason = FileOperationStopReason.Failure;
      // The message comes from GetExtendedErrorInformationIfStatusCode with NotFound and
      // Forbidden, and the original exception is kept as the inner exception.
      fosea.Exception = new Exception(exception.GetExtendedErrorInformationIfStatusCode(HttpStatusCode.NotFound, HttpStatusCode.Forbidden), exception);
      OnStopped(fosea);

    }
    catch (Exception ex)
    {
      if (speedMeasurementAgent != null && speedMeasurementAgent.IsAutoproberRunning)
        speedMeasurementAgent.CancelAutoprober();

      OnStopped(new FileOperationStopEventArgs { Reason = FileOperationStopReason.Failure, Exception = ex });
    }
    finally
    {
      // The flag is cleared on every exit path, so IsRunning turns false and the agent can be
      // started again.
      _running = false;
    }
  }

  private void OnProgressChanged(FileOperationProgressChangeEventArgs eventArgs)
  {
    if (ProgressChanged != null)
      ProgressChanged(this, eventArgs);
  }

  private void OnStopped(FileOperationStopEventArgs eventArgs)
  {
    if (Stopped != null)
      Stopped(this, eventArgs);
  }

  public void Cancel()
  {
    // Cancelling an idle agent does nothing; otherwise the thread Start created is aborted under
    // the lock Start also uses.
    if (!IsRunning)
      return;

    lock (this)
    {
      var thread = _thread;
      if (thread != null)
        thread.Abort();
    }
  }

  public bool IsRunning
  {
    get
    {
      return _running;
    }
  }

  public event EventHandler<FileOperationStopEventArgs> Stopped;

  public event EventHandler<FileOperationProgressChangeEventArgs> ProgressChanged;

  private FileOperationParameters _parameters;

  [Import]
  private IGoogleFileSystemService _googleFileSystemService;

  [Import]
  private IFileSystemProviderService _fileSystemProviderService;

  /// <summary>
  /// The flag is volatile so a value written by the worker thread is seen by IsRunning and Start on
  /// other threads.
  /// </summary>
  private volatile bool _running;

  [Import]
  private IFileContentTypeDetectionService _fileContentTypeDetectionService;

  private Thread _thread;

  [Import]
  private ISpeedMeasurementService _speedMeasurementService;

  /// <summary>
  /// The retry check in the upload loop treats these status codes, plus 429, as transient.
  /// </summary>
  private static HttpStatusCode[] retryCodes = new HttpStatusCode[] {System.Net.HttpStatusCode.RequestTimeout, System.Net.HttpStatusCode.InternalServerError, System.Net.HttpStatusCode.BadGateway
      , System.Net.HttpStatusCode.ServiceUnavailable, System.Net.HttpStatusCode.GatewayTimeout, (HttpStatusCode)429 };
}
