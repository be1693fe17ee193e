// Missing from the first commit: the other half of the Google properties provider (PropertyLoader): the name property's
// validation and saving, as the Amazon properties provider does them; the property IDs, names and categories it reads;
// and the node it reads for each ID, with the properties the panel shows.
using System.Linq;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.UI.Windows;

internal sealed partial class PropertyLoader
{
    private static bool IsBucketNode(IGoogleFileSystemProvider provider, string id)
    {
        return provider.IsBucketID(id);
    }

    private void ValidateNameValue(object sender, ValidatePropertyValueEventArgs e)
    {
        var id = ((string[])((PropertyItem)sender).Tag)[0];
        var provider = GoogleFileSystemService.Value.GetProvider(Project);

        e.IsValid = GoogleFileSystemService.Value.GetContextInfoProvider(Project).ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters
        {
            NodeName = e.NewValue as string,
            NodeType = provider.IsObjectID(id) ? FileSystemNodeType.File : FileSystemNodeType.Container,
            ParentID = provider.GetParentNodeID(id)
        }) == null;
    }

    private void OnNameValueChanged(object sender, PropertyValueChangedEventArgs e)
    {
        FilePropertySavingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
        {
            Project = Project,
            ServiceName = GoogleFileSystemService.Value.GetProvider(Project).ServiceName,
            ChangeInfos = ((string[])((PropertyItem)sender).Tag)
                .Select(id => new FilePropertyChangeInfo { FileNodeID = id, NewValue = e.NewValue, ChangeType = FilePropertyChangeTypes.Name })
                .ToArray()
        });
    }
}

internal static class Strings
{
    /// <summary>Shown in place of a name that differs among the selected items.</summary>
    public const string MultipleValuesTitle = "<multiple>";
}

/// <summary>The IDs and names of the Google properties in the properties panel, and the keys of its annotations.</summary>
internal static class PropertyItems
{
    public const string COMMON_CATEGORY = "Access";
    public const string NAME_PROPERTY_ITEM = "Access control list";
    public const string ACL_PROPERTY_ITEM = "googleAcl";
    public const string PERMISSIONS_PROPERTY_ITEM = "googleDefaultObjectAcl";
    public const string CACHE_CONTROL_PROPERTY_ITEM = "googleCacheControl";
    public const string ETAG_PROPERTY_ITEM = "ETag";
    public const string PUBLIC_LINK_PROPERTY_ITEM = "Public link";
    public const string STORAGE_CLASS_PROPERTY_ITEM = "googleStorageClass";
    public const string BUCKET_LOCATION_TAG = "Location";
    public const string CORS_PROPERTY_ITEM = "googleBucketCors";
    public const string CORS_PROPERTY_ITEM_value = "Bucket CORS";
    public const string PROJECT_ANNOTATION_ID = PropertiesEditorServiceAnnotationProperties.PropertiesUserInterfaceProjectName;
    public const string NODE_ID_ANNOTATION_ID = PropertiesEditorServiceAnnotationProperties.PropertiesUserInterfacePropertiesSourceNames;
    public const string TYPE_ID_ANNOTATION_ID = PropertiesEditorServiceAnnotationProperties.PropertiesUserInterfaceProfileName;
}

/// <summary>The IDs, names and categories of the properties every storage's nodes have.</summary>
internal static class PredefinedPropertyItemCategories
{
    public static class Common
    {
        public const string NAME_PROPERTY_ITEM = "Name";
        public const string TITLE_PROPERTY_ITEM = "Path";
    }

    public static class FileSystem
    {
        public const string SIZE_PROPERTY_ITEM = "Size";
        public const string MODIFIED_PROPERTY_ITEM = "LastModificationTime";
        public const string LAST_MODIFICATION_TIME_PROPERTY_ITEM = "Last modified";

        public static class ContentStream
        {
            public const string CONTENT_TYPE_PROPERTY_ITEM = "Content type";
        }
    }

    public static class Http
    {
        public const string CATEGORY = "HTTP";
    }

    public static class GoogleCloudStorage
    {
        public const string CATEGORY = "Bucket settings";
    }
}

internal static class GoogleFileSystemNodeExtensions
{
    /// <summary>Reads a node by its ID with the properties the properties panel shows.</summary>
    public static IGoogleFileSystemNode GetNode(this IGoogleFileSystemProvider provider, string id)
    {
        return provider.GetNodeByID(
            id,
            FileSystemNodeProperties.Name | FileSystemNodeProperties.Path | FileSystemNodeProperties.Type | FileSystemNodeProperties.Size |
            FileSystemNodeProperties.LastModificationTimeUtc | FileSystemNodeProperties.ContentType | FileSystemNodeProperties.CacheControl,
            GoogleFileSystemNodeProperties.ETag | GoogleFileSystemNodeProperties.BucketLocation | GoogleFileSystemNodeProperties.BucketStorageClass);
    }

    extension(IGoogleFileSystemNode node)
    {
        public bool IsFolder => node.NodeType == FileSystemNodeType.Container;

        /// <summary>The node's type as the properties panel titles it.</summary>
        public string Type => node.NodeType == FileSystemNodeType.Container ? "Folder" : "File";
    }
}
