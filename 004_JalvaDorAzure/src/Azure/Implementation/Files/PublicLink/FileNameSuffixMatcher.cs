/*
 * Decides whether a file-system node is a link node. It looks up the provider for the given node
 * type, fetches only the node's Name, and tests whether the name ends with UrlSuffix, ignoring
 * case.
 */
using System.ComponentModel.Composition;

using JalvaDor.Azure.Contracts.FilesCommon;

using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;

namespace FilePublicLinks
{
	[Export]
	internal sealed class FileNameSuffixMatcher
	{
		[Import]
		IFileSystemProviderService _fileSystemProviderService;

		//

		public bool IsLinkNode( IProject project, string fileShareProviderNodeTypeName, string fileSystemNodeID )
		{
			IFileSystemProvider fsp = _fileSystemProviderService.GetProvider( project, fileShareProviderNodeTypeName );
			IFileSystemNode nodeFileShare = fsp.GetNodeByID( fileSystemNodeID, FileSystemNodeProperties.Name );

			return ( nodeFileShare.Name.EndsWith( AzureFileServiceConstants.UrlSuffix, System.StringComparison.OrdinalIgnoreCase ) );
		}
	}
}
