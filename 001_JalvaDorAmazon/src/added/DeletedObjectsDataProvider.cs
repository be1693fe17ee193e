// Missing from the first commit: the deleted-objects view of the Amazon tool window, which ServiceNodeEntry hands to
// the S3 panel while "Show deleted objects" is on. It lists a folder with its deleted objects (the provider's listing
// of versions); the Amazon context menu (003 FileSystemContextMenuProvider2) stands in for the standard one there.
using System.Collections.Generic;
using System.Linq;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;

internal sealed class DeletedObjectsDataProvider : IAmazonFileSystemContainer
{
    private readonly IAmazonFileSystemProvider fileSystemProvider;

    public DeletedObjectsDataProvider(IAmazonFileSystemProvider fileSystemProvider)
    {
        this.fileSystemProvider = fileSystemProvider;
    }

    public IList<IFileSystemNode> LoadFiles(string locationID, FileSystemNodeProperties requiredProperties)
    {
        return fileSystemProvider.GetChildNodes(locationID, FileSystemChildNodeRetrievalOptions.Default, requiredProperties, AmazonFileSystemNodeProperties.None, true)
            .Cast<IFileSystemNode>().ToList();
    }

    public FileSystemUIAdditionalColumnInfo[] AdditionalColumns => new FileSystemUIAdditionalColumnInfo[0];

    public bool NeedToDisplayCurrentLocation => true;

    public bool NeedToDisplayParentItemReference => true;

    public bool NeedToDisplayStandardContextMenuItems => false;

    public bool CanDropOrPasteFiles => true;

    public string DefaultDragEffect => null;
}
