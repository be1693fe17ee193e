/*
 * Exposes the synchronized storage providers and the local storages resolved from the composition
 * service. Each list is resolved lazily on its first read and the array is kept for later reads.
 * The two properties are independent, so reading one doesn't resolve the other.
 */
namespace Services
{
    using JalvaDor.Contracts.ComponentModel.Composition;
    using JalvaDor.Contracts.Data.Storage.Synchronized;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;

    /// <summary>
    /// Provides a service that manages synchronized storage providers and local storages.
    /// </summary>
    [Export(typeof(ISynchronizedStorageService))]
    internal sealed class SynchronizedStorageService : ISynchronizedStorageService
    {
        #region identity

        [Import]
        private IComponentCompositionService _compositionService;

        /// <summary>
        /// Stays null until the matching property is first read.
        /// </summary>
        private ISynchronizedStorageProvider[] _storageProviders;
        private ILocalSynchronizedStorage[] _localStorages;

        #endregion

        #region properties

        public IEnumerable<ISynchronizedStorageProvider> Providers
        {
            get
            {
                // Only null triggers resolution, so a resolved empty array is also kept and not
                // resolved again.
                if (_storageProviders == null)
                    _storageProviders = _compositionService.ResolveAll<ISynchronizedStorageProvider>();
                return _storageProviders;
            }
        }

        public IEnumerable<ILocalSynchronizedStorage> LocalStorages
        {
            get
            {
                if (_localStorages == null)
                    _localStorages = _compositionService.ResolveAll<ILocalSynchronizedStorage>();
                return _localStorages;
            }
        }

        #endregion
    }
}
