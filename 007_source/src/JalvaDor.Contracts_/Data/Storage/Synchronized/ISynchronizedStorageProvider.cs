using JalvaDor.Contracts.Data.Properties;
using System;

namespace JalvaDor.Contracts.Data.Storage.Synchronized
{
	/// <summary>
	/// Describes a provider that provides a synchronized storage.
	/// </summary>
	/// <remarks>
	/// Synchronized storage provider serves as a bridge between the synchronized storage service and
	/// an actual system-dependent storage. Since <see cref="Storage.Synchronized.ISynchronizedStorageService"/> is not latform-dependent
	/// this interface shouldn't contain any platform dependent data.
	/// </remarks>
	public interface ISynchronizedStorageProvider
	{
		/// <summary>
		/// Gets the identifier associated with this provider.
		/// This value establishes a relation between the provider and its metadata.
		/// If there is no metadata associated this value should be <see cref="Guid.Empty"/>.
		/// </summary>
		/// <remarks>
		/// Metadata is a <see cref="ICompositionService"/> additional information shipped with
		/// an export.
		/// </remarks>
		Guid ID { get; }

		/// <summary>
		/// Determines whether the synchronized storage is available.
		/// </summary>
		/// <returns>Synchronized storage.</returns>
		bool IsAvailable();

		/// <summary>
		/// Gets the information about synchronized storage e.g MEF metadata.
		/// </summary>
		IReadOnlyProperties Metadata { get; }
	}
}
