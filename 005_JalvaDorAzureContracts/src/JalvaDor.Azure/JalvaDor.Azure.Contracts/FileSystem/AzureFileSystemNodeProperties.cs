namespace JalvaDor.Azure.Contracts.FileSystem
{
	/// <summary>
	/// Additional Azure properties of <see cref="IFileSystemNode"/>
	/// </summary>
	public enum AzureFileSystemNodeProperties: long
	{
		/// <summary>
		/// The none.
		/// </summary>
		None = 0x0000000L,

		/// <summary>
		/// The blob type.
		/// </summary>
		BlobType = 0x0000001L
	}
}
