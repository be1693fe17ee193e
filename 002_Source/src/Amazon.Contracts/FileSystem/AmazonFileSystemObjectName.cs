namespace JalvaDor.Amazon.Contracts.FileSystem
{
    public class AmazonFileSystemObjectName
    {
        private AmazonFileSystemObjectType _Type;
        private string _BucketName;
        private string _Key;
        private string _VersionID;
        private bool _IsDeleteMarker;
        private bool _IsLatestVersion;
        private bool _IsDeleted;

        public AmazonFileSystemObjectName()
        { }

        /// <summary>The version ID S3 gives an object written while the bucket's versioning was off.</summary>
        public const string UnversionedID = "null";

        /// <summary>The name part that ends a folder's marker object: its key ends with the separator alone.</summary>
        public const string FolderSpecialNameID = "";

        public AmazonFileSystemObjectType Type { get { return _Type; } set { _Type = value; } }

        public string BucketName { get { return _BucketName; } set { _BucketName = value; } }

        public string Key { get { return _Key; } set { _Key = value; } }

        public string VersionID { get { return _VersionID; } set { _VersionID = value; } }

        public bool IsDeleteMarker { get { return _IsDeleteMarker; } set { _IsDeleteMarker = value; } }

        public bool IsLatestVersion { get { return _IsLatestVersion; } set { _IsLatestVersion = value; } }

        public bool IsDeleted { get { return _IsDeleted; } set { _IsDeleted = value; } }
    }
}
