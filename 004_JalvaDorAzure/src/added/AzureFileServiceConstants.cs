// Missing from the first commit: constants of the Azure file-share links and uploads, inferred from their uses.
static class AzureFileServiceConstants
{
    // A share's root as a path after the share's address, and the link of a path with its shared access signature.
    public const string DirectoryFolderRootPath = "";
    public const string SharedAccessSignature = "/{0}?{1}";
    // Files uploaded as page blobs (virtual disks).
    public const string UrlSuffix = ".vhd";
}

// The service name the file-share public-link provider answers for (the share provider's ServiceName).
static class FileSystemProviderNodeTypeNames
{
    public const string Container = "Files";
}

// Kinds of property changes the file-share saving provider applies (the blob one spells the same kinds through StringLookup).
static class AzureFilePropertyChangeKind
{
    public const string AS_ContentType = "ContentType";
    public const string AS_CacheControl = "CacheControl";
    public const string QU_QuotaGb = "Quota";
    public const string CO_CorsConfiguration = "Cors";
}
