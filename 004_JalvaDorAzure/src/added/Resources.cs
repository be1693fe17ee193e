// Missing from the first commit: the resource class behind Resources.* in the blob provider; texts inferred from
// the call sites (ContainerName_ValidationRegex is the resource name StorageNameValidator puts in its messages).
static class Resources
{
    public const string Message_BlobIdIsUnrecognized = "The blob ID is not recognized.";
    public const string Message_NodeTepIsNotSet = "The node type is not set.";
    public const string Message_InvalidVirtualFolderPathFormat = "The virtual folder path is not valid.";
    public const string ContainerName_ValidationRegex = "container";
}
