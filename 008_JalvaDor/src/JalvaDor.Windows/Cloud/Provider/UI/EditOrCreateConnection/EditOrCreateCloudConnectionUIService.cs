/*
 * Picks the UI provider for creating or editing a cloud connection by asking each factory resolved
 * from the composition service in turn. Both lookups return the first provider that a factory's
 * Try method yields. When no factory accepts, they throw a bare Exception, so callers never
 * receive null.
 */
namespace Services
{
    using JalvaDor.Contracts.ComponentModel.Composition;
    using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
    using JalvaDor.Contracts.Projects;
    using System;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Coordinates between available providers of edit/create connection user interface components.
    /// </summary>
    [Export(typeof(IEditOrCreateCloudConnectionUIService))]
    internal sealed class EditOrCreateCloudConnectionUIService : IEditOrCreateCloudConnectionUIService
    {
        #region identity

        /// <summary>
        /// MEF fills this import when the part is composed. Both lookups depend on it, so they
        /// can't run before imports are satisfied.
        /// </summary>
        [Import]
        private IComponentCompositionService _compositionService;


        #endregion

        #region interfaces

        #region IEditOrCreateCloudConnectionUIService

        public IEditOrCreateCloudConnectionUIProvider GetCreateCloudConnectionUIProvider(string providerID)
        {
            // Factories are resolved again on every call, and nothing is cached here. The edit
            // lookup below does the same, passing the solution item instead of a provider ID.
            var factories = _compositionService.ResolveAll<IEditOrCreateCloudConnectionUIProviderFactory>();
            foreach (var factory in factories)
            {
                if (factory.TryGetCreateCloudConnectionUIProvider(providerID, out var provider))
                    return provider;
            }

            throw new Exception();
        }

        public IEditOrCreateCloudConnectionUIProvider GetEditCloudConnectionUIProvider(ISolutionItem item)
        {
            var factories = _compositionService.ResolveAll<IEditOrCreateCloudConnectionUIProviderFactory>();
            foreach (var factory in factories)
            {
                if (factory.TryGetEditCloudConnectionUIProvider(item, out var provider))
                    return provider;
            }

            throw new Exception();
        }

        #endregion

        #endregion


    }
}
