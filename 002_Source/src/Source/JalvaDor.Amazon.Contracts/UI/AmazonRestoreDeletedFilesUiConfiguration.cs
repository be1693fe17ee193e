/*
 * Carries the connection string and the node ids passed to the restore-deleted-files UI.
 */
namespace JalvaDor.Amazon.Contracts.Ui
{
    public class AmazonRestoreDeletedFilesUiConfiguration
    {
        private string _storageConnectionString;
        private string[] _fileSystemNodeIds;

        public string StorageConnectionString { get { return _storageConnectionString; } set { _storageConnectionString = value; } }
        public string[] FileSystemNodeIds { get { return _fileSystemNodeIds; } set { _fileSystemNodeIds = value; } }
    }
}
