// Added: the factory that hands an Amazon connection its Cloud Explorer node provider (AmazonProjectCloudProvider), which
// nothing in the first commit exported; written as FTP's FtpCloudUIProviderFactory and its CloudUIProviderFactoryBase.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;

[ExportMetadata("ProjectType", AmazonConnectionService.ProjectTypeName)]
[Export(typeof(ICloudUIProviderFactory))]
internal sealed class AmazonCloudUIProviderFactory : ICloudUIProviderFactory, IDisposable
{
    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private IAmazonConnectionService connectionService;

    private readonly Dictionary<Guid, ICloudUIProvider> providers = new Dictionary<Guid, ICloudUIProvider>();

    public bool TryGetProvider(ISolutionItem item, out ICloudUIProvider provider)
    {
        provider = null;

        IProject project = item as IProject;
        if (project == null || !connectionService.IsProjectValid(project))
            return false;

        if (providers.TryGetValue(item.ID, out provider))
            return true;

        AmazonProjectCloudProvider amazonProvider = new AmazonProjectCloudProvider();
        amazonProvider.AssignItem(item);
        compositionService.SatisfyImportsOnce(amazonProvider);
        provider = amazonProvider;

        providers[item.ID] = provider;
        return true;
    }

    public void Dispose()
    {
        foreach (var i in providers)
            (i.Value as IDisposable)?.Dispose();

        providers.Clear();
    }
}
