/*
 * Holds the inputs for getting a public link to a file: the storage connection string, the file
 * node identifier, the retrieval mode, and whether a CDN should be considered.
 */
namespace JalvaDor.Azure.Contracts.PublicLink
{
    public class AzurePublicLinkRetreivalConfiguration
    {
		/// <summary>
		/// Sets only Mode to Auto, so the strings stay null and ConsiderCdn stays false until they
		/// are assigned.
		/// </summary>
		public AzurePublicLinkRetreivalConfiguration()
		{
			Mode = AzurePublicLinkRetreivalMode.Auto;
		}

		string _storageConnectionString;
		public string StorageConnectionString
		{
			get { return _storageConnectionString; }
			set { _storageConnectionString = value; }
		}
		
		string _fileSystemNodeId;
        public string FileSystemNodeId
        {
			get { return _fileSystemNodeId; }
			set { _fileSystemNodeId = value; }
        }

		AzurePublicLinkRetreivalMode _mode;
        public AzurePublicLinkRetreivalMode Mode
        {
			get { return _mode; }
			set { _mode = value; }
        }

		bool _considerCdn;
		public bool ConsiderCdn
		{
			get { return _considerCdn; }
			set { _considerCdn = value; }
		}
	}
}
