/*
 * Supplies Google storage UI providers, accepting only solution items that are projects the
 * connection service validates, and creating a GoogleStorageUIProvider bound to the given item.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;

[Export(typeof(ICloudUIProviderFactory))]
[ExportMetadata("ProjectType", "E0615683-938F-4512-8F68-B09CC4D25FEB")]
internal sealed class GoogleCloudUIProviderFactory : CloudUIProviderFactory
{
    [Import]
    private IGoogleConnectionService connectionService;

    protected override bool SupportsProject(ISolutionItem project)
    {
        var p = project as IProject;
        if (p == null) return false;

        return connectionService.IsProjectValid(p);
    }

    protected override ICloudUIProvider CreateProvider(ISolutionItem project)
    {
        var provider = new GoogleStorageUIProvider();

        provider.SetSolutionItem(project);

        return provider;
    }
}
