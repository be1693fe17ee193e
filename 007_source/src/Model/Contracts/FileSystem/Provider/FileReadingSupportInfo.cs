namespace JalvaDor.Contracts.FileSystem.Provider
{
	// Information about how file reading operations are supported by some file data stream
	public class FileReadingSupportInfo
	{
		public FileReadingSupportInfo()
		{
			this.Annotations = new Annotations();
		}

		// Indicates whether the file reading stream provides a Seek() operation
		public bool StreamSupportsSeek { get; set; }
		public int? ReadBlockSizeHint { get; set; }
		public bool ReadFailureIsCritical{ get; set; }
		public long? FileLength { get; set; }
		public Annotations Annotations { get; set; }
	}
}
