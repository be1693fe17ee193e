using System;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
	/// <summary>
	/// Represents file reading strategy.
	/// </summary>
	public class FileReadingSupportInfo
	{
		/// <summary>
		/// Gets a value indicating whether the stream returned by <see cref="M:IAsyncFileSystemProvider.OpenFileForReadingAsync"/> supports seek.
		/// </summary>
		public bool StreamSupportsSeek
		{
			get;
			set;
		}

		/// <summary>
		/// Represents the size of block the file should be read by.
		/// </summary>
		public int? ReadBlockSizeHint
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the size of file.
		/// </summary>
		public long? FileSize
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the content MIME type.
		/// </summary>
		public string ContentType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the date and time that is the last write or content change of the file, in UTC time.
		/// </summary>
		public DateTime? LastModificationTimeUtc
		{
			get;
			set;
		}

		public bool ReadFailureIsCritical { get; set; }

		public Annotations Annotations { get; set; } = new Annotations();
	}
}
