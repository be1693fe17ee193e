/*
 * Creates either an Azure file share or a directory inside one, depending on where the requested
 * node sits under the shares root. A node directly under the root is treated as a share: it is
 * created if absent and can be given permissions from the request's annotations. Any deeper node
 * is created as a directory. Progress is reported as complete once either path finishes.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.Shares.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;

sealed class FileShareCreator
{
	#pragma warning disable 649
	[Import]
	Lazy<IAzureFileSystemService> fileSystemService;
	#pragma warning restore 649

	public async Task CreateFileShareAsync(FileOperationParameters parameters, IProgress<FileOperationProgress> progress, CancellationToken cancellationToken)
	{
		var provider = fileSystemService.Value.GetSharesProvider(parameters.SourceLocation.Project);
		CloudFileShare share;

		{
			var name = provider.NormalizeID(parameters.SourceLocation.FileSystemNodeID);
			var parentName = provider.GetParentNodeID(name);

			if (provider.RootNodeID.Equals(parentName, StringComparison.Ordinal))
				share = provider.GetShareReference(name);
			else
			{
				var shareProvider = provider;
				await shareProvider.GetDirectoryReference(name).CreateIfNotExistsAsync(cancellationToken).ConfigureAwait(false);
				share = null;
			}
		}

		if (share != null)
		{
			try
			{
				await share.CreateIfNotExistsAsync(cancellationToken).ConfigureAwait(false);

				if (parameters.Annotations.TryGetValue(StringLookup.GetString(988784490), out object value))
				{
					// The annotation value is cast directly, so a value of any type other than
					// FileSharePermissions throws InvalidCastException.
					var permissions = (FileSharePermissions)value;
					await share.SetPermissionsAsync(permissions, cancellationToken).ConfigureAwait(false);
				}
			}
			catch (StorageException e)
			{
				var info = e.RequestInformation;
				var extendedInfo = info?.ExtendedErrorInformation;

				// A conflict caused by the share still being deleted is rethrown as a plain
				// Exception carrying the HTTP status message. Every other storage error propagates
				// unchanged through throw.
				if (info != null && info.HttpStatusCode == (int)HttpStatusCode.Conflict &&
				    extendedInfo != null && extendedInfo.ErrorCode == StorageErrorCodeStrings.ContainerBeingDeleted)
					throw new Exception(info.HttpStatusMessage);

				throw;
			}
		}

		progress?.Report(new FileOperationProgress { CompletionPercentage = 100 });
	}
}
