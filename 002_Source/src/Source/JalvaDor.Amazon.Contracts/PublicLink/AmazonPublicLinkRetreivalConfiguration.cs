/*
 * Collects what the public link UI needs: a dialog owner, the connection string, the node id and a
 * retrieval mode.
 */
namespace JalvaDor.Amazon.Contracts.PublicLink
{
    public class AmazonPublicLinkRetreivalConfiguration
    {
        private object _dialogOwner;
        private string _storageConnectionString;
        private string _fileSystemNodeId;
        private AmazonPublicLinkRetreivalMode _mode;

        /// <summary>
        /// Auto is the enum's first member and so already its default value; the constructor sets
        /// it explicitly anyway.
        /// </summary>
        public AmazonPublicLinkRetreivalConfiguration()
        {
            Mode = AmazonPublicLinkRetreivalMode.Auto;
        }

        /// <summary>
        /// The owner is typed object, so any window type can be passed.
        /// </summary>
        public object DialogOwner { get { return _dialogOwner; } set { _dialogOwner = value; } }

        public string StorageConnectionString { get { return _storageConnectionString; } set { _storageConnectionString = value; } }

        public string FileSystemNodeId { get { return _fileSystemNodeId; } set { _fileSystemNodeId = value; } }

        public AmazonPublicLinkRetreivalMode Mode { get { return _mode; } set { _mode = value; } }
    }
}
