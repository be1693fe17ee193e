/*
 * Deletes Amazon S3 objects on a background thread and reports the outcome through events. Start
 * checks that parameters are set and no run is active, then hands the parameters to a worker
 * thread. Run picks a single-object delete or a batch delete by the mode, then raises a 100
 * percent progress event and a Stopped event carrying success, cancellation or failure. Each
 * delete borrows an S3 client from the provider of the source project and returns it in a finally
 * block. Cancel aborts the worker thread, and Run reports that as a cancellation.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files;
using JalvaDor.Contracts.Files.Operations;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;

internal sealed class FileOperationAgent : IFileOperationAgent
{
    private FileOperationParameters parameters;

    [Import]
    private IAmazonFileSystemService fileSystemService;

    /// <summary>
    /// Volatile because it is written on the caller's thread and the worker thread, and read
    /// without a lock by Start, Cancel and IsRunning; Run's finally block clears it.
    /// </summary>
    private volatile bool isRunning;

    private Thread thread;

    [Import]
    private Lazy<IAmazonS3Helper> s3Helper;

    public FileOperationParameters Parameters
    {
        get { return parameters; }
        set { parameters = value; }
    }

    #region Start

    public void Start()
    {
        if ((Parameters == null) || IsRunning)
            throw new InvalidOperationException();

        // Set before the thread exists, so IsRunning already reads true when Start returns.
        isRunning = true;

        try
        {
            thread = new Thread(Run) { IsBackground = true };

            // Cancel takes the same lock, so Abort cannot run while the thread is being started.
            lock (this)
            {
                thread.Start(Parameters);
            }
        }
        catch (Exception e)
        {
            // If the thread cannot be created or started, the flag is cleared and the failure is
            // raised through Stopped on the caller's thread.
            isRunning = false;
            OnStopped(new FileOperationStopEventArgs() { Reason = FileOperationStopReason.Failure, Exception = e });
        }
    }

    private void DeleteSingle(FileOperationParameters operationParameters)
    {
        var provider = fileSystemService.GetProvider(operationParameters.SourceLocation.Project);
        var objectName = provider.GetObjectName(operationParameters.SourceLocation.FileSystemNodeID);

        // With this flag set, a file delete removes every stored version of the key instead of
        // sending one delete request.
        bool flexibleDeletion = operationParameters.Annotations.GetFlag(AmazonFileSystemProvider.KeyAttributes_FlexibleDeletion);

        var client = provider.AquireClient();
        try
        {
            switch (objectName.Type)
            {
                case AmazonFileSystemObjectType.Bucket:
                    // Removes the bucket together with all objects still in it.
                    AmazonS3Util.DeleteS3BucketWithObjects(client, objectName.BucketName);
                    break;

                // A folder's contents come as operations of their own (the deletion and rename plans); the folder itself is its marker object.
                case AmazonFileSystemObjectType.Directory:
                    client.DeleteObject(objectName.BucketName, objectName.Key);
                    break;

                case AmazonFileSystemObjectType.File:
                    if (flexibleDeletion == true)
                    {
                        s3Helper.Value.DeleteAllVersions(client, objectName.BucketName, objectName.Key);
                    }
                    else
                    {
                        var r = new DeleteObjectRequest() { BucketName = objectName.BucketName, Key = objectName.Key };

                        // The request targets the version held in the object name only when this
                        // flag is set; otherwise it is a plain delete of the key.
                        if (operationParameters.Annotations.GetFlag(AmazonFileSystemProvider.KeyAttributes_OperationDeleteVersion))
                        {
                            r.VersionId = objectName.VersionID;
                        }

                        client.DeleteObject(r);
                    }

                    break;
            }
        }
        finally
        {
            provider.RevokeClient(client);
        }
    }

    private void DeleteBatch(FileOperationParameters operationParameters)
    {
        // An empty batch returns without borrowing a client, and Run still reports success.
        if (operationParameters.Operations.Length == 0)
            return;

        var provider = fileSystemService.GetProvider(operationParameters.SourceLocation.Project);

        var client = provider.AquireClient();
        try
        {
            // The bucket comes from the first operation alone, and every key in the list is
            // deleted from that bucket.
            var bucket = provider.GetObjectName(operationParameters.Operations[0].SourceLocation.FileSystemNodeID).BucketName;

            // No VersionId is set, so the batch deletes by key only.
            var list = operationParameters.Operations.Select(operation => new KeyVersion() { Key = provider.GetObjectName(operation.SourceLocation.FileSystemNodeID).Key }).ToList();

            s3Helper.Value.DeleteObjects(client, bucket, list);
        }
        finally
        {
            provider.RevokeClient(client);
        }
    }

    #endregion Start

    private void Run(Object parameter)
    {
        isRunning = true;

        try
        {
            var operationParameters = (FileOperationParameters)parameter;

            if (operationParameters.Mode == FileOperationMode.Single)
            {
                DeleteSingle(operationParameters);
            }
            else
            {
                DeleteBatch(operationParameters);
            }

            OnProgressChanged(new FileOperationProgressChangeEventArgs() { CompletionPercentage = 100 });
            OnStopped(new FileOperationStopEventArgs() { Reason = FileOperationStopReason.Success });
        }
        catch (ThreadAbortException)
        {
            // The runtime rethrows ThreadAbortException after this block, but the finally block
            // still clears the flag.
            OnStopped(new FileOperationStopEventArgs() { Reason = FileOperationStopReason.Cancel });
        }
        catch (Exception e)
        {
            OnStopped(new FileOperationStopEventArgs() { Reason = FileOperationStopReason.Failure, Exception = e });
        }
        finally
        {
            isRunning = false;
        }
    }

    #region Events

    private void OnProgressChanged(FileOperationProgressChangeEventArgs args)
    {
        // When called from Run, handlers execute on the worker thread.
        if (ProgressChanged != null)
            ProgressChanged(this, args);
    }

    private void OnStopped(FileOperationStopEventArgs args)
    {
        if (Stopped != null)
            Stopped(this, args);
    }

    #endregion Events

    public void Cancel()
    {
        // Returns quietly when no run is active.
        if (IsRunning == false)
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
}
