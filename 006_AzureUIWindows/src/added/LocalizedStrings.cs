// Missing from the first commit: the string table of JalvaDor.Azure.UI.Windows behind LocalizedStrings: the named texts
// the container, blob and share properties providers show, and the keyed ones (Get) of the metadata editor window; each
// text inferred from its call site.
using System.Collections.Generic;

internal static class LocalizedStrings
{
    // BlobContainerPropertiesProvider
    public const string MultipleEntriesValue = "(multiple values)";
    public const string FileSystemNodeFileContentPropertiesCategoryName = "Content";
    public const string FileSystemNodeChecksumPropertyDescription = "The MD5 hash of the content, as the storage keeps it.";
    public const string FileSystemNodeLastModificationTimeUtcPropertyName = "Last modified";
    public const string AzureBlobFileSystemNodeContentTypePropertyName = "Content type";
    public const string AzureBlobFileSystemNodeContentTypePropertyDescription = "\n\nAzure sends it as the Content-Type header when the blob is downloaded.";
    public const string AzureNodeCacheControlPropertyName = "Cache control";
    public const string AzureCategoryName = "Azure";
    public const string AzureBlobEntityTypePropertyName = "Blob type";
    public const string AzureBlobEntityTypePropertyDescription = "The kind of blob: a block blob (files), a page blob (virtual disks) or an append blob (logs).";
    public const string AzureBlobEntityPublicLinkPropertyName = "Public link";
    public const string AzureBlobEntityCdnPublicLinkPropertyName = "CDN public link";
    public const string AzureBlobEntityCdnPublicLinkPropertyDescription = "The link of the blob through the connection's CDN endpoint.";
    public const string CorsPropertyDescriptionSuffix = "\n\nThe rules apply to all the containers of the storage account.";

    // AzureShareFilePropertiesProvider
    public const string PropertiesEditor_MultipleEntriesValue = MultipleEntriesValue;
    public const string PropertiesEditor_ChecksumProperty_Description = FileSystemNodeChecksumPropertyDescription;
    public const string PropertiesEditor_ContentTypeProperty_Description_Extension = "\n\nAzure sends it as the Content-Type header when the file is downloaded.";
    public const string PropertiesEditor_FileShareNominalQuotaProperty_Description = "The largest size the share may grow to, in gigabytes.";
    public const string PropertiesEditor_FileShareUsedCapacityProperty_Description = "The size of the share's content, in gigabytes.";
    public const string PropertiesEditor_CorsMultipleValue_Description_Extension = "\n\nThe rules apply to all the shares of the storage account.";

    // MetadataEditorWindow
    static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
    {
        { -1038619593, "/JalvaDor.Azure.UI.Windows;component/src/app/connections/metadataeditorwindow.xaml" },
        { -1038619121, "Metadata of '{0}'" },
        { -1038619107, "Delete" },
        { -1038619085, "Metadata" },
        { -1038619097, "There is already an entry with this name." },
        { -1038618992, "The name must start with a letter or '_'." },
        { -1038619309, "The name may contain only letters, digits and '_'." },
        { -1038619379, "The " },
        { -1038619337, "value" },
        { -1038619390, "name" },
        { -1038619349, " must not be empty." },
        { -1038619181, "The name must not contain spaces or any of ( ) < > @ , ; : \\ \" ' / [ ] ? = { }." },
        { -1038619168, "The name may contain only printable ASCII characters." },
        { -1038619217, "The value must not contain control characters." },
        { -1038619521, "A line break in the value must be followed by a space or a tab." },
        // the text of the DataGrid's new-item row (CollectionView.NewItemPlaceholder)
        { -1038619630, "{NewItemPlaceholder}" },
    };

    public static string Get(int id) => Texts[id];
}
