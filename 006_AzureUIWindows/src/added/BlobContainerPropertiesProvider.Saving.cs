// Added: the lost half of BlobContainerPropertiesProvider (JalvaDor.Azure.Storage.vNext/.../BlobContainerPropertiesProvider.cs):
// the properties it reads and the changes it hands to the property saving UI, which saves them through the blobs'
// saving provider (004 AzureFilePropertySavingProvider: ContentType, CacheControl, PublicAccess, Cors, Metadata);
// a new name goes to the rename operation of the file operations UI.
using System;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Windows.Contracts.UI.Files.FileOperations;

internal sealed partial class BlobContainerPropertiesProvider
{
    private const FileSystemNodeProperties NodeProperties = FileSystemNodeProperties.Default | FileSystemNodeProperties.Checksum |
        FileSystemNodeProperties.ContentType | FileSystemNodeProperties.CacheControl;

    internal const string MetadataPropertyName = "Metadata";
    internal const string CdnPublicLinkPropertyName = "CdnPublicLink";
    internal const string ContentTypeChange = "ContentType";
    internal const string CacheControlChange = "CacheControl";
    internal const string PublicAccessChange = "PublicAccess";

    [Import]
    private Lazy<IFileOperationsUIControlService> _fileOperationsUIService;

    private void SaveChanges(string[] fileSystemNodeIDs, string changeType, object newValue)
    {
        _filePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
        {
            Project = GetProject(),
            ServiceName = _fileSystemService.Value.GetBlobsProvider(GetProject()).ServiceName,
            ChangeInfos = fileSystemNodeIDs.Select(id => new FilePropertyChangeInfo { FileNodeID = id, ChangeType = changeType, NewValue = newValue }).ToArray()
        });
    }

    internal static void Rename(IFileSystemProvider provider, IFileOperationsUIControlService operations, string nodeID, string newName)
    {
        var node = provider.GetNodeByID(nodeID, FileSystemNodeProperties.Type);
        var parentPath = provider.GetNodeByID(provider.GetParentNodeID(nodeID), FileSystemNodeProperties.Path).Path;
        operations.ShowRenameUI(new RenameUIParameters
        {
            Project = provider.Project,
            ServiceName = provider.ServiceName,
            ExistingFileNodeID = nodeID,
            NewFileNodeID = provider.GetNodeIDFromPath(provider.GetAbsolutePathFromRelativePath(parentPath, newName), node.NodeType),
            StartWithoutDialog = true
        });
    }

    private void Rename(IFileSystemProvider provider, string nodeID, string newName) =>
        Rename(provider, _fileOperationsUIService.Value, nodeID, newName);
}

/// <summary>The access levels a container may be given (Unknown is only read).</summary>
internal static class AzureContainerBlobsNode
{
    public static readonly Microsoft.WindowsAzure.Storage.Blob.BlobContainerPublicAccessType[] AllowedPublicAccessLevels =
    {
        Microsoft.WindowsAzure.Storage.Blob.BlobContainerPublicAccessType.Off,
        Microsoft.WindowsAzure.Storage.Blob.BlobContainerPublicAccessType.Container,
        Microsoft.WindowsAzure.Storage.Blob.BlobContainerPublicAccessType.Blob
    };
}

/// <summary>The kind of a blob storage node, from its ID's prefix (004 BlobFileSystemNodeIDs), shown above its properties.</summary>
internal static class FileSystemNodeTypePropertyValueConverter
{
    public static string GetTypeName(string nodeID)
    {
        if (nodeID.StartsWith("container:", StringComparison.Ordinal))
            return "Blob container";
        if (nodeID.StartsWith("dir:", StringComparison.Ordinal))
            return "Folder";
        return "Blob";
    }
}

/// <summary>Shows a value as it is (a number as its digits) and takes it back as typed.</summary>
internal sealed class PassThroughValueConverter : JalvaDor.Contracts.PropertyEditor.IPropertyValueConverter
{
    public object ConvertFrom(object value) => value;

    public object ConvertTo(object value, Type resultDesiredType) =>
        value == null || resultDesiredType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, resultDesiredType);
}
