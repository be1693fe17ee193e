/*
 * Builds shareable URLs for Azure file-share items, where an item is a file, a directory or the
 * share itself. GetPublicLinkAsync checks CanGetPublicLink, then calls RetrieveLinkAsync with the
 * SharedAccessSignature mode. RetrieveLinkAsync resolves the project's shares provider and picks
 * between plain URIs and URIs carrying a read or list signature. The path of a directory relative
 * to its share comes from GetPublicLinkUsingFallback.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.Storage.File;

using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;
using JalvaDor.Azure.Contracts.Shares.FileSystem;

using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.PublicLink;
using JalvaDor.Contracts.Projects;

namespace FilePublicLinks
{
	[Export( typeof( IFilePublicLinkProvider ) )]
	[Export]
	internal sealed class AzureFilePublicLinkProvider : IFilePublicLinkProvider
	{
		// File System
		[Import]
		Lazy<IAzureFileSystemService> _fileSystemService;

		// Connection
		[Import]
		Lazy<IAzureConnectionService> _connectionService;

		//

		string GetPublicLinkUsingFallback( string shareLink, IAzureShareFileSystemProvider fileSystemProvider )
		{
			// Finds the share that contains the item and the paths of both nodes, so the item path
			// can be made relative to the share root. The result is placed into the localized
			// fallback message format, which callers then append to a share URI.
			string shareID = fileSystemProvider.GetParentShareID( shareLink );

			IFileSystemNode share = fileSystemProvider.GetNodeByID( shareID, FileSystemNodeProperties.Path );
			IFileSystemNode item = fileSystemProvider.GetNodeByID( shareLink, FileSystemNodeProperties.Path );

			string path = fileSystemProvider.GetRelativePathFromAbsolutePath( share.Path, item.Path );
			return string.Format( Strings.FileSystemProvider_PublicLinkFallbackMessage, path );
		}

		string AppendToLink( string baseLink, string newPart )
		{
			// Joins with exactly one slash at the seam, e.g. "share" and "/dir/x" give
			// "share/dir/x". Only one leading slash of newPart is removed.
			if ( !baseLink.EndsWith( "/" ) )
				baseLink += "/";
			if ( newPart.StartsWith( "/" ) )
				newPart = newPart.Remove( 0, 1 );

			return baseLink + newPart;
		}

		string GetPublicLinkUsingTemporaryAccessCode( AzurePublicLinkRetrievalConfiguration parameters, IAzureShareFileSystemProvider fileSystemProvider )
		{
			string itemID = parameters.FileSystemNodeID;

			// These URIs carry no signature. A file returns its own URI and a directory returns
			// its share URI plus its relative path. Any ID that is neither a file nor a directory
			// is treated as a share and gets the root path appended.
			if ( fileSystemProvider.IsFileID( itemID ) )
			{
				CloudFile cf = fileSystemProvider.GetFileReference( itemID );
				return cf.Uri.OriginalString;
			}
			else if ( fileSystemProvider.IsDirectoryID( itemID ) )
			{
				CloudFileDirectory cfd = fileSystemProvider.GetDirectoryReference( itemID );
				return AppendToLink( cfd.Share.Uri.OriginalString, GetPublicLinkUsingFallback( itemID, fileSystemProvider ) );
			}
			else
			{
				CloudFileShare csh = fileSystemProvider.GetShareReference( itemID );
				return AppendToLink( csh.Uri.OriginalString, AzureFileServiceConstants.DirectoryFolderRootPath );
			}
		}

		string GetPublicLinkUsingPermissions( AzurePublicLinkRetrievalConfiguration parameters, IAzureShareFileSystemProvider fileSystemProvider )
		{
			string itemID = parameters.FileSystemNodeID;

			// The start is set two days before now, e.g. with UTC now on day 10 the signature is
			// valid from day 8 until ten years after that. The same window is used for all three
			// item kinds.
			DateTime fileServiceTime = DateTime.UtcNow.AddDays( -2 );
			DateTime fileServiceExpiryTime = fileServiceTime.AddYears( 10 );

			if ( fileSystemProvider.IsFileID( itemID ) )
			{
				CloudFile cf = fileSystemProvider.GetFileReference( itemID );

				// A file gets a Read signature on the file itself, and the returned query string
				// is appended directly to the file URI.
				string accessPermissions = cf.GetSharedAccessSignature( new SharedAccessFilePolicy()
				{
					Permissions = SharedAccessFilePermissions.Read,
					SharedAccessStartTime = fileServiceTime,
					SharedAccessExpiryTime = fileServiceExpiryTime
				} );

				return cf.Uri.OriginalString + accessPermissions;
			}
			else if ( fileSystemProvider.IsDirectoryID( itemID ) )
			{
				CloudFileDirectory cfd = fileSystemProvider.GetDirectoryReference( itemID );

				//^ Access Permissions
				string accessPermissions = cfd.Share.GetSharedAccessSignature( new SharedAccessFilePolicy()
				{
					Permissions = SharedAccessFilePermissions.List,
					SharedAccessStartTime = fileServiceTime,
					SharedAccessExpiryTime = fileServiceExpiryTime
				} );
				// The List signature above covers the whole share. The escaped relative directory
				// path and the signature, stripped of its leading '?', are then placed into the
				// SharedAccessSignature format, which is appended to the share URI.
				string directoryFolderPath = Uri.EscapeUriString( GetPublicLinkUsingFallback( itemID, fileSystemProvider ) );
				accessPermissions = string.Format( AzureFileServiceConstants.SharedAccessSignature, directoryFolderPath, accessPermissions.TrimStart( new[] { '?' } ) );

				return cfd.Share.Uri.OriginalString + accessPermissions;
			}
			else
			{
				CloudFileShare csh = fileSystemProvider.GetShareReference( itemID );

				string accessPermissions = csh.GetSharedAccessSignature( new SharedAccessFilePolicy()
				{
					Permissions = SharedAccessFilePermissions.List,
					SharedAccessStartTime = fileServiceTime,
					SharedAccessExpiryTime = fileServiceExpiryTime,
				} );
				// The share uses the same format, with the root path in place of a directory path.
				accessPermissions = string.Format( AzureFileServiceConstants.SharedAccessSignature, AzureFileServiceConstants.DirectoryFolderRootPath, accessPermissions.TrimStart( new[] { '?' } ) );

				return csh.Uri.OriginalString + accessPermissions;
			}
		}

		public Task<string> RetrieveLinkAsync( AzurePublicLinkRetrievalConfiguration parameters, CancellationToken cancellationToken )
		{
			// Get FileSystem Service
			IAzureShareFileSystemProvider fileSystemProvider = _fileSystemService.Value.GetSharesProvider( parameters.Project );

			// Get Mode
			AzurePublicLinkRetrievalMode actualMode = parameters.Mode;
			// Auto resolves to SharedAccessSignature, so only PublicContainer selects the unsigned
			// URIs.
			if ( actualMode == AzurePublicLinkRetrievalMode.Auto )
				actualMode = AzurePublicLinkRetrievalMode.SharedAccessSignature;

			// Get Link
			switch ( actualMode )
			{
				// Both branches compute the link synchronously and wrap it in a completed task;
				// the cancellation token is not consulted.
				case AzurePublicLinkRetrievalMode.PublicContainer:
					return Task.FromResult( GetPublicLinkUsingTemporaryAccessCode( parameters, fileSystemProvider ) );

				case AzurePublicLinkRetrievalMode.SharedAccessSignature:
					return Task.FromResult( GetPublicLinkUsingPermissions( parameters, fileSystemProvider ) );

				default:
					throw new Exception();
			}
		}

		public bool CanGetPublicLink( IProject project, string nodeTypeName )
		{
			// Only Container nodes qualify, and only for a valid project that does not use
			// development storage. Other cases return false rather than throwing.
			if ( nodeTypeName != FileSystemProviderNodeTypeNames.Container )
				return false;

			//^ We can return public link to the Share root folder.

			// Check if project valid and not using Development Storage
			return _connectionService.Value.IsProjectValid( project ) &&
				!_connectionService.Value.GetConnectionData( project ).IsDevelopmentStorage;
		}
		
		public Task<string> GetPublicLinkAsync( IProject project, string nodeTypeName, string nodeID, CancellationToken cancellationToken = default )
		{
			// A node that fails CanGetPublicLink raises an exception. Because the mode is fixed to
			// SharedAccessSignature, this method returns signed URIs.
			if ( !CanGetPublicLink( project, nodeTypeName ) )
				throw new Exception();

			//

			AzurePublicLinkRetrievalConfiguration parameters = new AzurePublicLinkRetrievalConfiguration()
			{
				Project = project,
				FileSystemNodeID = nodeID,
				Mode = AzurePublicLinkRetrievalMode.SharedAccessSignature
			};

			return this.RetrieveLinkAsync( parameters, cancellationToken );
		}
	}
}
