// The client's data model and helpers that the surviving files call (missing from the first commit).
namespace JalvaDor.Google.Client.Storage
{
    /// <summary>Names of the XML API (headers, continuation token elements).</summary>
    public static class Constants
    {
        public const string ContinuationElement = "ContinuationToken";
        public const string TypeElement = "Type";
        public const string VersionElement = "Version";

        public static class HeaderConstants
        {
            public const string Date = "x-goog-date";
            public const string PrefixForStorageHeader = "x-goog-";
            public const string PrefixForStorageMetadata = "x-goog-meta-";
            public const string ProjectId = "x-goog-project-id";
            public const string CopySource = "x-goog-copy-source";
            public const string MetadataDirective = "x-goog-metadata-directive";
            public const string Resumable = "x-goog-resumable";
        }
    }

    public static class GoogleCloudStorageConstants
    {
        public const string NextMarker = "NextMarker";
        public const string ContinuationTokenCurrentVersion = "1.0";
        public const string LstClient = "Object";
    }

    /// <summary>Messages of the client.</summary>
    static class SR
    {
        public const string ContinuationTokenVersionMismatch = "The continuation token's version does not match this client.";
        public const string UnexpectedElement = "Unexpected element '{0}'.";
        public const string ExpectedNonEmptyElement = "Element '{0}' is empty.";
    }

    /// <summary>A continuation token of a listing.</summary>
    public abstract class ContinuationTokenBase
    {
    }
}

namespace JalvaDor.Google.Client.Storage.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>A listed item: an object or a virtual directory.</summary>
    public interface ICloudItem
    {
        Uri Uri { get; }

        GoogleStorageClient Client { get; }

        CloudBucket Bucket { get; }

        CloudDirectory Parent { get; }
    }

    [Flags]
    public enum ObjectListingDetails
    {
        None = 0,
        Metadata = 1,
        All = Metadata,
    }

    /// <summary>The storage classes of the XML API.</summary>
    public enum StorageClass
    {
        Standard,
        DurableReducedAvailability,
    }

    /// <summary>The bucket locations of the XML API.</summary>
    public enum BucketLocation
    {
        US,
        EU,
        US_EAST1,
        US_EAST2,
        US_EAST3,
        US_CENTRAL1,
        US_CENTRAL2,
        US_WEST1,
    }

    /// <summary>The permissions of a signed URL.</summary>
    [Flags]
    public enum SharedAccessObjectPermissions
    {
        None = 0,
        Read = 1,
        Write = 2,
        Delete = 4,
    }

    /// <summary>What a signed URL grants, and until when.</summary>
    public sealed class SharedAccessObjectPolicy
    {
        public SharedAccessObjectPermissions Permissions { get; set; }

        public DateTimeOffset? SharedAccessExpiryTime { get; set; }
    }

    /// <summary>An object's URI, properties and metadata.</summary>
    public sealed class ObjectRecord
    {
        Uri uri;
        ObjectProperties properties = new ObjectProperties();
        IDictionary<string, string> metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Uri GetUri() { return this.uri; }

        internal void ChangeUri(Uri value) { this.uri = value; }

        public ObjectProperties GetProperties() { return this.properties; }

        internal void SetProperties(ObjectProperties value) { this.properties = value; }

        public IDictionary<string, string> GetMetadata() { return this.metadata; }

        internal void SetMetadata(IDictionary<string, string> value) { this.metadata = value; }
    }

    /// <summary>One segment of a listing with the token of the next.</summary>
    public sealed class ResultSegment<T>
    {
        public ResultSegment(List<T> items, ObjectContinuationToken continuationToken)
        {
            this.Items = items;
            this.ContinuationToken = continuationToken;
        }

        public List<T> Items { get; private set; }

        public ObjectContinuationToken ContinuationToken { get; private set; }
    }
}
