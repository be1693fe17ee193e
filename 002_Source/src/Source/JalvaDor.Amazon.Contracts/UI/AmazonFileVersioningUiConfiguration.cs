/*
 * Carries the connection string and node id passed to the file versioning UI.
 */
namespace JalvaDor.Amazon.Contracts.Ui
{
    public class AmazonFileVersioningUiConfiguration
    {
        private string _storageConnectionString;
        private string _fileSystemNodeId;

        public string StorageConnectionString { get { return _storageConnectionString; } set { _storageConnectionString = value; } }
        public string FileSystemNodeId { get { return _fileSystemNodeId; } set { _fileSystemNodeId = value; } }
    }
}
