namespace JalvaDor.Google.Contracts.UI 
{
	/// <summary>
	/// Provides methods to obtain UI elements that implementing plugins 
	/// can use with Google file system operations.
	/// </summary>
	public interface IGoogleFileSystemUiService
	{
		/// <summary>
		/// Gets an image that represents a bucket as a small image.
		/// </summary>
		/// <remarks>
		/// You may use the returned object, or you may use your own object.
		/// </remarks>
		/// <value>
		/// The small bucket image.
		/// </value>
		object BucketSmallImage { get; }

		/// <summary>
		/// Gets an image that represents a bucket as a large image.
		/// </summary>
		/// <remarks>
		/// You may use the returned object, or you may use your own object.
		/// </remarks>
		/// <value>
		/// The large bucket image.
		/// </value>
		object BucketLargeImage { get; }
	}
}
