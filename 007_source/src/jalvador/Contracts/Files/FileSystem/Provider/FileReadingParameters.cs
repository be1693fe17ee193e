namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
	/// <summary>
	/// Represents a set of parameters supplied to <see cref="M:IAsyncFileSystemProvider.OpenFileForReadingAsync"/> call.
	/// </summary>
	public class FileReadingParameters
	{
		/// <summary>
		/// Gets or sets the file system node ID.
		/// </summary>
		public string /*!*/FileNodeID
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the hint to the provider hinting the size of stream
		/// (useful for situations when file size is not known in advance).
		/// </summary>
		public long? StreamLengthHint
		{
			get;
			set;
		}

		public Annotations Annotations { get; set; } = new Annotations();
	}
}
