namespace JalvaDor.Google.Contracts.FileSystem 
{
	using JalvaDor.Contracts.Plugins;
	using System.Collections.Generic;
	
	/// <summary>
	/// Provides methods and properties to manage storage classes.
	/// </summary>
	public interface IGoogleStorageClassService
	{
		/// <summary>
		/// Gets a value that represents the default account storage class.
		/// </summary>
		GoogleStorageClass DefaultStorageClass { get; }

		/// <summary>
		/// Gets an enumeration of objects that provide information about storage classes.
		/// </summary>
		IEnumerable<IGoogleStorageClassInfo> StorageClasses { get; }

		/// <summary>
		/// Gets information about the specified storage class.
		/// </summary>
		/// <param name="storageClass">The storage class to get information about.</param>
		/// <returns>The object that provides the requested information.</returns>
		IGoogleStorageClassInfo GetStorageClassInfo( GoogleStorageClass storageClass );
	}
}
