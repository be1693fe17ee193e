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

        public AmazonFileSystemObjectType Type { get { return _Type; } set { _Type = value; } }

        public string BucketName { get { return _BucketName; } set { _BucketName = value; } }

        public string Key { get { return _Key; } set { _Key = value; } }

        public string VersionID { get { return _VersionID; } set { _VersionID = value; } }

        public bool IsDeleteMarker { get { return _IsDeleteMarker; } set { _IsDeleteMarker = value; } }

        public bool IsLatestVersion { get { return _IsLatestVersion; } set { _IsLatestVersion = value; } }

        public bool IsDeleted { get { return _IsDeleted; } set { _IsDeleted = value; } }
    }
}
