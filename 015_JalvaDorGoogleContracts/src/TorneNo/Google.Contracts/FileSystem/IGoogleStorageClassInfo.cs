namespace JalvaDor.Google.Contracts.FileSystem 
{
	/// <summary>
	/// Provides methods and properties to obtain information about a storage class.
	/// </summary>
	public interface IGoogleStorageClassInfo
	{
		/// <summary>
		/// Gets the storage class to which this information applies.
		/// </summary>
		GoogleStorageClass StorageClass { get; }

		/// <summary>
		/// Gets the user friendly description of the storage class.
		/// </summary>
		string Description { get; }
	}
}
