/*
 * Reports saving progress as two settable counts, total files and processed files, both zero until
 * assigned.
 */
namespace JalvaDor.Ftp.Contracts.PropertiesEditing
{
    public class FtpFilePropertiesSavingChangesProgressInfo
    {
        private int totalFiles = 0;
        public int TotalFiles
        {
            get { return totalFiles; }
            set { totalFiles = value; }
        }

        private int processedFiles = 0;
        public int ProcessedFiles
        {
            get { return processedFiles; }
            set { processedFiles = value; }
        }
    }
}
