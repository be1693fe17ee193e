namespace JalvaDor.Contracts.Files.FileSystem.UI
{
	/// <summary>
	/// Contains information about file system column info
	/// </summary>
	public class FileSystemUIAdditionalColumnInfo
	{
		#region ' Properties '
		private string _titleColumn;

		/// <summary>
		/// Column name
		/// </summary>
		public string Name
		{
			get { return _titleColumn; }
			set { _titleColumn = value; }
		}

		private string _dataAnnotationKey;

		/// <summary>
		/// Column data annotation key
		/// </summary>
		public string DataAnnotationKey
		{
			get { return _dataAnnotationKey; }
			set { _dataAnnotationKey = value; }
		}

		private int _priority;

		/// <summary>
		/// Column order priority 
		/// </summary>
		public int Priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		#endregion ' Properties '
	}
}
