namespace JalvaDor.Amazon.Contracts.Versioning
{
    /// <summary>
    /// Represents amazon Restore Deleted Files progress information.
    /// </summary>
    public class AmazonRestoreDeletedFilesProgressInfo
    {
        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        public AmazonRestoreDeletedFilesProgressInfo()
        {
        }
        
        /// <summary>
        /// Gets or sets the total files to restore.
        /// </summary>
        public int TotalFiles
        {
            get
            {
                return totalFiles;
            }
            set
            {
                totalFiles = value;
            }
        }
        private int totalFiles;

        /// <summary>
        /// Gets or sets the processed files.
        /// </summary>
        public int ProcessedFiles
        {
            get
            {
                return processedFiles;
            }
            set
            {
                processedFiles = value;
            }
        }
        private int processedFiles;
    }
}
