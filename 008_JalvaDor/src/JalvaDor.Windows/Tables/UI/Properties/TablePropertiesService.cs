/*
 * Opens the properties editor for a set of cloud table entities through the DebouncedEditorLoader
 * base class. EditProperties hands the base a callback that loads the entity IDs, cache and title
 * into the provider. The base calls CreateEditor to obtain that provider, which takes the first
 * provider a resolved factory offers for the project.
 */
namespace Services
{
    using JalvaDor.Contracts.ComponentModel.Composition;
    using JalvaDor.Contracts.PropertyEditor;
    using JalvaDor.Contracts.Tables.Provider;
    using JalvaDor.Contracts.Tables.UI.Properties;
    using JalvaDor.Contracts.Projects;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;

    /// <summary>
    /// Provides services for displaying the properties for cloud table entities.
    /// </summary>
    [Export(typeof(ITablePropertiesService))]
    internal sealed class TablePropertiesService : DebouncedEditorLoader<ITablePropertiesServiceProvider>, ITablePropertiesService
    {
        #region identity

        [Import]
        private IComponentCompositionService _compositionService;

        #endregion

        #region overrides

        protected override ITablePropertiesServiceProvider CreateEditor(IProject project, string operationDescription)
        {
            var providerFactories = _compositionService.ResolveAll<ITablePropertiesServiceProviderFactory>();
            foreach (var providerFactory in providerFactories)
            {
                if (providerFactory.TryGetProvider(project, out var provider))
                    return provider;
            }

            // Null means no factory handles this project.
            return null;
        }

        #endregion


        #region intefaces
        #region ITablePropertiesService

        public void EditProperties(IProject project, IReadOnlyList<ITableEntityID> entityIDs, ITablePropertyCache cache = null, string title = null)
        {
            // Passes null as the second argument and the title as the last. The lambda forwards
            // the base class's ct value straight to LoadProperties.
            LoadEditor(project, null,
                (provider, ct) => provider.LoadProperties(entityIDs, cache, title, ct),
                title);
        }

        #endregion

        #endregion
    }
}
