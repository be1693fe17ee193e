namespace JalvaDor.Google.Contracts.PropertiesEditing 
{
	/// <summary>
	/// Specifies information about the amount of progress that 
	/// has been made when saving properties.
	/// </summary>
	public class GoogleFilePropertiesSavingChangesProgressInfo
	{
		private int processedFiles;
		private int totalFiles;
		
		/// <summary>
		/// Gets or sets the total number of files to process.
		/// </summary>
		public System.Int32 TotalFiles
		{
			get { return totalFiles; }
			set { totalFiles = value; }
		}

		/// <summary>
		/// Gets or sets the number of files processed so far.
		/// </summary>
		public System.Int32 ProcessedFiles
		{
			get { return processedFiles; }
			set { processedFiles = value; }
		}
	}
}
