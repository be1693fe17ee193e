/*
 * Supplies a property saving provider for Google projects only. For a project that passes
 * IsProjectValid, it makes a FilePropertySavingProvider bound to that project. It fills the
 * provider's imports and returns true. Any other project gives false and a null provider.
 */
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;
using System.ComponentModel.Composition;

[Export(typeof(IFilePropertySavingProviderFactory))]
internal sealed class FilePropertySavingProviderFactory : IFilePropertySavingProviderFactory
{
    #region IFilePropertySavingProviderFactory Members

    public bool TryGetProvider(IProject project, string propertyIDPrefix, out IFilePropertySavingProvider provider)
    {
        provider = null;

        if (!this._googleConnectionService.IsProjectValid(project))
        {
            return false;
        }

        // propertyIDPrefix is not passed on; the provider receives only the project.
        var savingProvider = new FilePropertySavingProvider();
        savingProvider.SetProject(project);
        provider = savingProvider;
        // Imports are filled after SetProject, on the same object that is returned.
        this._componentCompositionService.SatisfyImportsOnce(provider);

        return true;
    }

    #endregion

    #region Instance Fields

    [Import]
    private IComponentCompositionService _componentCompositionService;
    [Import]
    private IGoogleConnectionService _googleConnectionService;

    #endregion
}
