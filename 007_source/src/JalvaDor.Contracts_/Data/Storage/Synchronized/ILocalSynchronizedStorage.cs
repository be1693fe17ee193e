namespace JalvaDor.Contracts.Data.Storage.Synchronized
{
	/// <summary>
	/// Provides a way to retrieve the local application data.
	/// </summary>
	/// <remarks>
	/// The implementation of this service provided by the underlying operating system.
	/// </remarks>
	/// <seealso cref="JalvaDor.Contracts.Data.Storage.Synchronized.ISynchronizedStorageProvider" />
	public interface ILocalSynchronizedStorage : ISynchronizedStorageProvider
	{
		/// <summary>
		/// Gets the path to the local application data storage.
		/// </summary>
		/// <returns>The path to the local application data.</returns>
		string GetAppDataPath();
	}
}
