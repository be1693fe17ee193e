// Missing from the first commit: the blob provider's node-ID prefixes and root node, and the project property that
// holds the connection string. A node ID is a prefix and the absolute URI of the container, virtual folder or blob;
// the folder and blob prefixes are the ones the provider's other half spells through StringLookup.
static class BlobFileSystemNodeIDs
{
    public const string ContainerPrefix = "container:";
    public const string FlatFolderPrefix = "dir:";
    public const string FlatFilePrefix = "blob:";

    // Names of the zero-length blobs other tools leave as folder markers; the provider hides them as folders.
    public const string RawBlobIDPrefix = "/$$$.$$$";
    public const string ZipBlobIDPrefix = "_$folder$";
    // The end of the marker blob this provider writes for a new folder ("made/", Blobs.cs CreateDirectory).
    public const string DirectoryBlobIDSuffix = "/";
}

static class AzureProjectProperties
{
    public const string ConnectionStringPropertyName = "ConnectionString";
}

partial class AzureBlobFileSystemProvider
{
    new const string RootNodeID = "/";
    const string RootNodeName = "Blob Containers";
}
