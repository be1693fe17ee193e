/*
 * Carries progress while changes are saved, as a total file count and a processed file count.
 */
using JalvaDor.Azure.Contracts.PropertiesEditing;
namespace JalvaDor.Azure.Contracts.PropertiesEditing
{
    public class AzureFilePropertiesSavingChangesProgressInfo
    {
        /// <summary>
        /// Both counts start at zero and accept any int value, since the setters check nothing.
        /// </summary>
        int _totalFiles;
        public int TotalFiles
        {
            get { return _totalFiles; }
            set { _totalFiles = value; }
        }

        int _processedFiles;
        public int ProcessedFiles
        {
			get { return _processedFiles; }
			set { _processedFiles = value; }
        }
    }
}
