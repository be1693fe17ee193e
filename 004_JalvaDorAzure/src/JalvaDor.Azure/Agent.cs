/*
 * Builds copy agents and property-saving providers for Azure projects through MEF exports, and
 * runs a server-side copy into a file share while polling its progress. FileOperationAgentFactory3
 * accepts only copy operations and picks FileCopyOperation for one specific target service name or
 * BlobFileCopier for any other. It wraps that worker's CopyFileAsync in an
 * AsyncFileOperationAgent. Workers, agents and providers are created with new, so their [Import]
 * fields stay null until SatisfyImportsOnce runs on them, and that call must come before they are
 * used. FileCopyOperation resolves a source URI, clears the target, starts the copy and then polls
 * it until it succeeds, fails or is cancelled.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Files.PublicLink;
using JalvaDor.Contracts.Projects;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using Microsoft.WindowsAzure.Storage.File;

[Export(typeof(IFileOperationAgentFactory))]
sealed class FileOperationAgentFactory3 : IFileOperationAgentFactory
{
    public int Priority => 0;

    /// <summary>
    /// Returns false with a null agent when AreParametersSupported rejects the parameters, and
    /// returns true with a composed agent otherwise.
    /// </summary>
    public bool TryGetFileOperationAgent(FileOperationParameters parameters, out IFileOperationAgent agent)
    {
        agent = null;

        if (!AreParametersSupported(parameters))
            return false;

        // The target service name alone picks the worker: the file-share copier for this one name,
        // the blob copier for any other.
        if (parameters.TargetLocation.ServiceName == StringLookup.GetString(988786369))
        {
            var worker = new FileCopyOperation();
            m_CompositionService.SatisfyImportsOnce(worker);

            // The lambda captures parameters and worker, so no copying happens here; the copy
            // starts only when the agent runs the delegate.
            agent = AsyncFileOperationAgent.Create(
                (progress, cancellationToken) =>
                worker.CopyFileAsync(parameters, progress, cancellationToken));
        }
        else
        {
            var worker = new BlobFileCopier();
            m_CompositionService.SatisfyImportsOnce(worker);

            agent = AsyncFileOperationAgent.Create(
                (progress, cancellationToken) =>
                worker.CopyFileAsync(parameters, progress, cancellationToken));
        }

        // The agent gets its own imports after creation, and Parameters is assigned after that,
        // once the agent is fully composed.
        m_CompositionService.SatisfyImportsOnce(agent);
        agent.Parameters = parameters;
        return true;
    }

    /// <summary>
    /// Accepts only non-null copy operations into a valid target project. Same-project copies are
    /// accepted at once. Cross-project copies are refused when the target uses development storage,
    /// and otherwise need a valid source project whose service can produce a public link.
    /// </summary>
    public bool AreParametersSupported(FileOperationParameters parameters)
    {
        if (parameters == null || parameters.OperationType != FileOperationType.Copy)
            return false;

        // Check whether destination project is supported.

        if (!m_AzureConnectionService.IsProjectValid(parameters.TargetLocation.Project))
            return false;

        // Public links are only supported for external cloning operations.

        if (parameters.SourceLocation.Project.Equals(parameters.TargetLocation.Project))
            return true;

        // A development-storage target is refused only here, after the same-project case has
        // already returned, so it blocks only cross-project copies.
        if (m_AzureConnectionService.GetConnectionData(parameters.TargetLocation.Project).IsDevelopmentStorage)
            return false;

        return
            m_AzureConnectionService.IsProjectValid(parameters.SourceLocation.Project) &&
            m_FilePublicLinkService.Value.CanGetPublicLink(parameters.SourceLocation.Project, parameters.SourceLocation.ServiceName);
    }

    [Import]
    IComponentCompositionService m_CompositionService = null;

    [Import]
    IAzureConnectionService m_AzureConnectionService = null;

    [Import]
    Lazy<IFilePublicLinkService> m_FilePublicLinkService = null;
}

[Export(typeof(IFilePropertySavingProviderFactory))]
sealed class FilePropertySavingProviderFactory : IFilePropertySavingProviderFactory
{
    public bool TryGetProvider(
        IProject project, string serviceName, out IFilePropertySavingProvider provider)
    {
        provider = null;

        if (!m_AzureConnectionService.IsProjectValid(project))
            return false;

        // The same service-name test as the agent factory picks between the two provider types;
        // SetProject runs before imports are satisfied.
        if (serviceName == StringLookup.GetString(988786369))
        {
            var p = new FilePropertySavingProvider();
            p.SetProject(project);
            provider = p;
        }
        else
        {
            var p = new AzureFilePropertySavingProvider();
            p.SetProject(project);
            provider = p;
        }

        m_CompositionService.SatisfyImportsOnce(provider);
        return true;
    }

    [Import]
    IComponentCompositionService m_CompositionService = null;

    [Import]
    IAzureConnectionService m_AzureConnectionService = null;
}

/// <summary>
/// Carries out one server-side copy into an Azure file share; its three Lazy imports are filled
/// only by SatisfyImportsOnce.
/// </summary>
sealed class FileCopyOperation
{
    [Import]
    Lazy<IAzureFileSystemService> m_AzureFileSystemService = null;

    [Import]
    Lazy<IFilePublicLinkService> m_FilePublicLinkService = null;

    [Import]
    Lazy<IFileSystemProviderService> m_FileSystemProviderService = null;

    /// <summary>
    /// The source provider may come back null if it is not a share provider, and that forces the
    /// public-link path even within one project.
    /// </summary>
    public async Task CopyFileAsync(FileOperationParameters parameters, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
    {
        var sourceProvider = m_FileSystemProviderService.Value.GetProvider(
            parameters.SourceLocation.Project,
            parameters.SourceLocation.ServiceName)
            as IAzureShareFileSystemProvider;

        var targetProvider = m_AzureFileSystemService.Value.GetSharesProvider(parameters.TargetLocation.Project);

        // Linear retry every 2 seconds with up to Int32.MaxValue attempts, so transient storage
        // errors keep retrying until the token is cancelled.
        var options = new FileRequestOptions
        {
            RetryPolicy = new LinearRetry(TimeSpan.FromSeconds(2), Int32.MaxValue)
        };

        var targetFile = targetProvider.GetFileReference(parameters.TargetLocation.FileSystemNodeID);

        Uri sourceFileUri;

        // The source node's own URI is used only when both ends are in the same project and the
        // source is a share provider; any other case gets a public link for the service to read
        // from.
        if (sourceProvider != null && parameters.SourceLocation.Project.Equals(parameters.TargetLocation.Project))
        {
            sourceFileUri = new Uri(sourceProvider.GetNodeUriByID(parameters.SourceLocation.FileSystemNodeID));
        }
        else
        {
            string publicLinkUrl = await m_FilePublicLinkService.Value.GetPublicLinkAsync(
                parameters.SourceLocation.Project,
                parameters.SourceLocation.ServiceName,
                parameters.SourceLocation.FileSystemNodeID,
                cancellationToken).ConfigureAwait(false);

            sourceFileUri = new Uri(publicLinkUrl);
        }

        // Clears any existing target file before the copy starts.
        await targetFile.DeleteIfExistsAsync(null, options, null, cancellationToken).ConfigureAwait(false);

        // Starts an asynchronous server-side copy; copyId is kept so a cancelled copy can be
        // aborted.
        string copyId = await targetFile.StartCopyAsync(
            sourceFileUri,
            null,
            null,
            options,
            null,
            cancellationToken).ConfigureAwait(false);

        // Stays true unless MonitorCopy returns normally. Exceptions other than cancellation leave
        // this method at once, with no abort or delete.
        bool isDeletionNeeded = true;

        try
        {
            await MonitorCopy(targetFile, options, progress, cancellationToken).ConfigureAwait(false);
            isDeletionNeeded = false;
        }
        catch (OperationCanceledException)
        {
            // abort the copy operation
            try
            {
                // Abort errors are swallowed, so cleanup still goes on to the delete below.
                await targetFile.AbortCopyAsync(copyId).ConfigureAwait(false);
            }
            catch
            {
            }
        }

        if (isDeletionNeeded)
        {
            try
            {
                // This overload takes no token, so the already-cancelled token does not stop
                // removal of the partial target file.
                await targetFile.DeleteIfExistsAsync().ConfigureAwait(false);
            }
            catch
            {
            }
            // The caller always sees cancellation here, even when abort or delete failed.
            throw new OperationCanceledException(cancellationToken);
        }
    }

    /// <summary>
    /// Polls the target's copy state until it reports success. It throws on Aborted, Invalid or
    /// Failed, and throws OperationCanceledException from the delay or fetch when the token
    /// cancels.
    /// </summary>
    async Task MonitorCopy(CloudFile file, FileRequestOptions options, IProgress<FileOperationProgress> progress,
        CancellationToken cancellationToken)
    {
        bool copyIsPending = true;

        do
        {
            // Waits 250 ms before each poll, including the first, and the wait itself stops early
            // when cancellation is requested.
            await Task.Delay(250, cancellationToken).ConfigureAwait(false);

            // CopyState is only refreshed by fetching attributes; without this the loop would read
            // stale state.
            await file.FetchAttributesAsync(null, options, null, cancellationToken).ConfigureAwait(false);

            var copyState = file.CopyState;

            switch (copyState.Status)
            {
                case CopyStatus.Pending:

                    {
                        // Missing byte counts become 0. For example, 250 of 1000 bytes gives
                        // (int)(0.25 × 100) = 25, while a total of 0 reports 100 to avoid dividing
                        // by zero.
                        long totalBytes = copyState.TotalBytes.GetValueOrDefault();
                        long bytesCopied = copyState.BytesCopied.GetValueOrDefault();

                        if (progress != null)
                        {
                            progress.Report(new FileOperationProgress
                            {
                                BytesTransferred = bytesCopied,
                                TotalBytes = totalBytes,
                                CompletionPercentage =
                                    totalBytes != 0 ? (int)(bytesCopied / (double)totalBytes * 100.0) : 100
                            });
                        }
                    }

                    break;

                // Ending the loop here is the only normal way out; a final 100% report follows.
                case CopyStatus.Success:

                    copyIsPending = false;

                    if (progress != null)
                    {
                        progress.Report(new FileOperationProgress
                        {
                            BytesTransferred = copyState.TotalBytes.GetValueOrDefault(),
                            CompletionPercentage = 100
                        });
                    }

                    break;

                // An aborted copy surfaces as a general exception with a fixed looked-up message.
                case CopyStatus.Aborted:
                    throw new Exception(StringLookup.GetString(988785922));

                // Invalid and Failed both throw with the service's own status description as the
                // message.
                case CopyStatus.Invalid:
                case CopyStatus.Failed:
                    throw new Exception(copyState.StatusDescription);
            }
        }
        while (copyIsPending);
    }
}
