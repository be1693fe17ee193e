/*
 * Exposes the synchronized storage providers and local synchronized storages as two read-only
 * sequences.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Data.Storage.Synchronized
{
    public interface ISynchronizedStorageService
	{
        IEnumerable<ISynchronizedStorageProvider> Providers { get; }
        IEnumerable<ILocalSynchronizedStorage> LocalStorages { get; }
    }
}
