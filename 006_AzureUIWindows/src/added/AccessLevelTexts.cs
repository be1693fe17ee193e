// Missing from the first commit: the texts of the container public access levels that BlobAccessLevelConverter shows.

namespace JalvaDor.Azure.Contracts.Properties
{
    internal static class Resources
    {
        public const string PublicAccessOff = "Private";
        public const string PublicAccessContainer = "Public container";
        public const string PublicAccessBlob = "Public blobs only";
    }
}
