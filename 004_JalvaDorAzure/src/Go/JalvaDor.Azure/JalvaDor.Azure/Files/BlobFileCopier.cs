/*
 * Copies a file node into an Azure blob storage target by starting a server-side blob copy and
 * polling it until it finishes. CopyFileAsync resolves the source and target providers, matches
 * the destination blob type to the source blob, and chooses the copy source: a direct blob URI or
 * a public link. Link nodes from non-blob sources are handed to BlobFileCopier2 instead.
 * WatchProgress polls the destination's copy state and reports progress. If the copy is cancelled,
 * the caller aborts the pending copy and deletes the partial destination before rethrowing.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Threading;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.PublicLink;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using FilePublicLinks;

/// <summary>
/// Copies files into Azure blob storage
/// </summary>
internal sealed class BlobFileCopier
{
   /// <summary>
   /// MEF imports wrapped in Lazy, so each service is resolved only when its Value is first read.
   /// </summary>
   [Import]
   private Lazy<IAzureFileSystemService> m_azureFileSystemService;

   [Import]
   private Lazy<IFilePublicLinkService> m_filePublicLinkService;

   [Import]
   private Lazy<FileNameSuffixMatcher> m_fileNameSuffixMatcher;

   [Import]
   private Lazy<IFileSystemProviderService> m_sourceFileSystemProviderService;

   [Import]
   private Lazy<IComponentCompositionService> m_componentCompositionService;

   /// <summary>
   /// Copies file
   /// </summary>
   /// <param name="parameters">Specifies parameters for the operation</param>
   /// <param name="progress">Progress object that will receive progress notifications as the operation is performed</param>
   /// <param name="cancellationToken">Cancellation token which can be used for cancelling the operation before it is completed</param>
   /// <returns>Asynchronous task</returns>
   public async Task CopyFileAsync (FileOperationParameters parameters, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
   {
      // The as cast yields null when the source provider is not a blob provider, which sends the
      // code down the link or public-link paths below.
      IAzureBlobFileSystemProvider sourceProvider = this.m_sourceFileSystemProviderService.Value.GetProvider (parameters.SourceLocation.Project, parameters.SourceLocation.ServiceName) as IAzureBlobFileSystemProvider;
      var targetProvider = this.m_azureFileSystemService.Value.GetBlobsProvider (parameters.TargetLocation.Project);
      // Waits two seconds between retries and allows up to int.MaxValue attempts. The cancellation
      // token is then the practical way to end a request that keeps failing.
      var requestOptions = new BlobRequestOptions
      {
         RetryPolicy = new LinearRetry (TimeSpan.FromSeconds (2), int.MaxValue),
      };
      // Block blob is the default when the source is not a blob and its type cannot be read.
      var blobType = BlobType.BlockBlob;
      if (sourceProvider != null)
      {
         // The client is revoked in the finally block, so it is returned even if the type lookup
         // throws.
         var client = sourceProvider.AquireClient ();
         try
         {
            // Asks the server for the source blob's real type so the destination can be created as
            // the same kind.
            blobType = (await client.GetBlobReferenceFromServerAsync (new Uri (sourceProvider.GetNodeUriByID (parameters.SourceLocation.FileSystemNodeID)), null, requestOptions, null, cancellationToken).ConfigureAwait (false)).BlobType;
         }
         finally
         {
            sourceProvider.RevokeClient (client);
         }
      }
      else if (this.m_fileNameSuffixMatcher.Value.IsLinkNode (parameters.SourceLocation.Project, parameters.SourceLocation.ServiceName, parameters.SourceLocation.FileSystemNodeID))
      {
         // The new copier gets its imports filled by the composition service before use. The early
         // return skips the direct-copy path entirely.
         var linkCopier = new BlobFileCopier2 ();
         this.m_componentCompositionService.Value.SatisfyImportsOnce (linkCopier);
         await linkCopier.CopyFileAsync (parameters, progress, cancellationToken).ConfigureAwait (false);
         return;
      }

      Microsoft.WindowsAzure.Storage.Blob.CloudBlob destinationBlob;
      var destinationClient = targetProvider.AquireClient ();
      try
      {
         // BlobType.Unspecified and BlockBlob both fall to the default case and produce a block
         // blob.
         switch (blobType)
         {
            case Microsoft.WindowsAzure.Storage.Blob.BlobType.PageBlob:
               destinationBlob = new Microsoft.WindowsAzure.Storage.Blob.CloudPageBlob (new Uri (targetProvider.GetNodeUriByID (parameters.TargetLocation.FileSystemNodeID)), destinationClient.Credentials);
               break;
            case Microsoft.WindowsAzure.Storage.Blob.BlobType.AppendBlob:
               destinationBlob = new Microsoft.WindowsAzure.Storage.Blob.CloudAppendBlob (new Uri (targetProvider.GetNodeUriByID (parameters.TargetLocation.FileSystemNodeID)), destinationClient.Credentials);
               break;
            default:
               destinationBlob = new Microsoft.WindowsAzure.Storage.Blob.CloudBlockBlob (new Uri (targetProvider.GetNodeUriByID (parameters.TargetLocation.FileSystemNodeID)), destinationClient.Credentials);
               break;
         }
      }
      finally
      {
         targetProvider.RevokeClient (destinationClient);
      }
      // A blob source in the same project is copied from its own URI. Any other source, such as a
      // different project or a non-blob node, is copied from a public link that the link service
      // produces.
      var sourceUri = sourceProvider != null && parameters.SourceLocation.Project.Equals (parameters.TargetLocation.Project) ? new Uri (sourceProvider.GetNodeUriByID (parameters.SourceLocation.FileSystemNodeID)) : new Uri (await this.m_filePublicLinkService.Value.GetPublicLinkAsync (parameters.SourceLocation.Project, parameters.SourceLocation.ServiceName, parameters.SourceLocation.FileSystemNodeID, cancellationToken).ConfigureAwait (false));

      // Delete a copy
      await StorageBlobExtensions.TryDeleteBlobWithOptionsAsync (destinationBlob, Microsoft.WindowsAzure.Storage.Blob.DeleteSnapshotsOption.None, null, requestOptions, null, cancellationToken).ConfigureAwait (false);

      // Initiate copying by creating a copy of blob (this method will run asynchronously)
      var copyId = await destinationBlob.StartCopyAsync (sourceUri, null, null, requestOptions, null, cancellationToken).ConfigureAwait (false);

      // Stays false when WatchProgress is cancelled, which triggers cleanup below.
      bool copied = false;
      try
      {
         // Track the file copying progress
         await this.WatchProgress (destinationBlob, requestOptions, progress, cancellationToken).ConfigureAwait (false);
         copied = true;
      }
      catch (OperationCanceledException)
      {
         // Aborting is best effort, and any error from it is swallowed so the cleanup still runs.
         try
         {
            await destinationBlob.AbortCopyAsync (copyId).ConfigureAwait (false);
         }
         catch
         { }
      }

      if (!copied)
      {
         // Cancel copying in case the target is still not copied
         try
         {
            // Uses CancellationToken.None because the caller's token is already cancelled and
            // would stop the delete.
            await StorageBlobExtensions.TryDeleteBlobWithOptionsAsync (destinationBlob, Microsoft.WindowsAzure.Storage.Blob.DeleteSnapshotsOption.None, null, null, null, CancellationToken.None).ConfigureAwait (false);
         }
         catch
         { }
         throw new OperationCanceledException (cancellationToken);
      }
   }

   #region Implementation

   /// <summary>
   /// Polls the destination blob until its copy state leaves Pending. Cancellation surfaces from
   /// Task.Delay or the fetch as OperationCanceledException.
   /// </summary>
   private async Task WatchProgress (Microsoft.WindowsAzure.Storage.Blob.CloudBlob destinationBlob, Microsoft.WindowsAzure.Storage.Blob.BlobRequestOptions requestOptions, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
   {
      bool complete = false;
      while (!complete)
      {
         // The 250 ms pause limits polling to about four requests per second.
         await Task.Delay (250, cancellationToken).ConfigureAwait (false);

         // CopyState is only refreshed by fetching attributes. Without this call the loop would
         // see stale status forever.
         await destinationBlob.FetchAttributesAsync (null, requestOptions, null, cancellationToken).ConfigureAwait (false);
         var state = destinationBlob.CopyState;
         switch (state.Status)
         {
            case Microsoft.WindowsAzure.Storage.Blob.CopyStatus.Pending:
               {
                  var totalBytes = state.TotalBytes.GetValueOrDefault ();
                  var bytesCopied = state.BytesCopied.GetValueOrDefault ();
                  // Percentage is bytesCopied / totalBytes × 100, truncated. For example, 512 of
                  // 2048 bytes gives 25. A zero or missing total reports 100.
                  progress?.Report (new FileOperationProgress { BytesTransferred = bytesCopied, TotalBytes = totalBytes, CompletionPercentage = totalBytes != 0 ? (int) ((double) bytesCopied / totalBytes * 100) : 100 });
                  break;
               }
            case Microsoft.WindowsAzure.Storage.Blob.CopyStatus.Success:
               // The copy was successful
               complete = true;
               // The final report sets only BytesTransferred and percentage, leaving TotalBytes at
               // its default.
               progress?.Report (new FileOperationProgress { BytesTransferred = state.TotalBytes.GetValueOrDefault (), CompletionPercentage = 100 });
               break;
            // Throws a plain Exception, not OperationCanceledException, so the caller's cancel
            // handler does not run for a server-side abort.
            case Microsoft.WindowsAzure.Storage.Blob.CopyStatus.Aborted:
               // The copy was canceled
               throw new Exception (StringLookup.GetString (988785922));
            // Failed and Invalid both surface the service's status description as the exception
            // message.
            case Microsoft.WindowsAzure.Storage.Blob.CopyStatus.Failed:
            case Microsoft.WindowsAzure.Storage.Blob.CopyStatus.Invalid:
               // The copy was not successful
               throw new Exception (state.StatusDescription);
         }
      }
   }

   #endregion
}
