/*
 * Applies a batch of property edits to Azure file storage one change at a time, in array order,
 * and reports progress after each change. The kind of each change picks its target: a file's
 * content type or cache control, a share's quota, or the CORS settings of the whole service
 * through the imported CORS service. The shares provider is resolved from the project given to
 * SetProject. An unknown kind or a wrong node type throws and ends the batch, and changes applied
 * before it stay saved.
 */
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.FilesCommon.Cors;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Projects;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

sealed class FilePropertySavingProvider : IFilePropertySavingProvider
{
	[Import]
	IAzureFileSystemService m_Service;

	[Import]
	IAzureCorsService m_CorsService;

	IProject m_Project;

	public IProject GetProject() =>
		m_Project;

	public void SetProject(IProject project) =>
		m_Project = project;

	public async Task SaveChangesAsync(FilePropertyChangeInfo[] changes, Action<FilePropertySavingChangesProgressInfo> progressCallback, CancellationToken cancellationToken = default)
	{
		if (changes == null)
			throw new ArgumentNullException(nameof(changes));

		// A single provider serves every change in the batch.
		var provider = m_Service.GetSharesProvider(GetProject());

		// This counts applied changes, not distinct files, although it is reported as
		// ProcessedFiles.
		int processedFiles = 0;

		foreach (var entry in changes)
		{
			switch (entry.ChangeType)
			{
				//
				// Content-Type
				//
				case AzureFilePropertyChangeKind.AS_ContentType:
					{
						// Only file nodes carry these headers; any other node type aborts the rest
						// of the batch.
						if (provider.GetNodeByID(entry.FileNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.File)
							throw new Exception();

						var fileReference = provider.GetFileReference(entry.FileNodeID);

						// Attributes are fetched first so that SetPropertiesAsync sends the file's
						// other existing properties back unchanged instead of clearing them.
						await
							fileReference
							.FetchAttributesAsync(cancellationToken)
							.ConfigureAwait(false);

						// A value that is not a string becomes null here.
						fileReference.Properties.ContentType = entry.NewValue as string;

						await
							fileReference
							.SetPropertiesAsync(cancellationToken)
							.ConfigureAwait(false);

						fileReference = null;

						break;
					}

				//
				// Cache-Control
				//
				case AzureFilePropertyChangeKind.AS_CacheControl:
					{
						if (provider.GetNodeByID(entry.FileNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.File)
							throw new Exception();

						var fileReference = provider.GetFileReference(entry.FileNodeID);

						await
							fileReference
							.FetchAttributesAsync(cancellationToken)
							.ConfigureAwait(false);

						fileReference.Properties.CacheControl = entry.NewValue as string;

						await
							fileReference
							.SetPropertiesAsync(cancellationToken)
							.ConfigureAwait(false);

						fileReference = null;

						break;
					}

				//
				// Quota
				//
				case AzureFilePropertyChangeKind.QU_QuotaGb:
					{
						// The quota belongs to the share, which appears as a Container node.
						if (provider.GetNodeByID(entry.FileNodeID, FileSystemNodeProperties.Type).NodeType != FileSystemNodeType.Container)
							throw new Exception();

						// NewValue must be a string; trimming lets " 5 " parse as 5, and
						// non-numeric text throws with a looked-up message.
						if (!Int32.TryParse(((string)entry.NewValue).Trim(), out var val))
							throw new Exception(StringLookup.GetString(988784281));

						var shareReference = provider.GetShareReference(entry.FileNodeID);

						await
							shareReference
							.FetchAttributesAsync(cancellationToken);

						shareReference.Properties.Quota = val;

						await
							shareReference
							.SetPropertiesAsync(cancellationToken)
							.ConfigureAwait(false);

						shareReference = null;

						break;
					}

				//
				// CORS configuration.
				//
				case AzureFilePropertyChangeKind.CO_CorsConfiguration:
					{
						// CORS is set for the whole service named by the provider, so the entry's
						// FileNodeID plays no part here.
						await
							m_CorsService
							.SetCorsAsync(provider.Project, provider.ServiceName, (CorsConfiguration)entry.NewValue, cancellationToken)
							.ConfigureAwait(false);

						break;
					}

				default:
					throw new Exception();
			}

			// This runs only after a change succeeds; three changes report 1/3, 2/3 and 3/3, and a
			// null callback is skipped.
			progressCallback?.Invoke(new FilePropertySavingChangesProgressInfo
			{
				TotalFiles = changes.Length,
				ProcessedFiles = ++processedFiles
			});
		}
	}
}
