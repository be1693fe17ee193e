/*
 * Holds two integer counters, total files and processed files; both start at zero, and nothing
 * here keeps the processed count within the total.
 */
namespace JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving
{
	public class FilePropertySavingChangesProgressInfo
	{
		private int _totalFiles;
		private int _processedFiles;
		public FilePropertySavingChangesProgressInfo()
		{
		}
		public int TotalFiles
		{
			get { return _totalFiles; }
			set { _totalFiles = value; }
		}
		public int ProcessedFiles
		{
			get { return _processedFiles; }
			set { _processedFiles = value; }
		}
	}
}
