/*
 * Reports save progress as a count of processed files out of a total file count.
 */
namespace JalvaDor.Amazon.Contracts.PropertiesEditing
{
    public class AmazonFilePropertiesSavingChangesProgressInfo
    {
        private int _totalFiles;
        private int _processedFiles;

        public int TotalFiles { get { return _totalFiles; } set { _totalFiles = value; } }
        public int ProcessedFiles { get { return _processedFiles; } set { _processedFiles = value; } }
    }
}
