/*
 * Builds the properties provider for a file system node of a valid Azure project. The secure
 * service node gets a share file provider, and every other node ID gets a blob container provider.
 * The project is set on the provider and its imports are filled before it is returned.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Projects;

[Export(typeof(IFileSystemPropertiesServiceProviderFactory))]
internal sealed class FileSystemPropertiesServiceProviderFactory : IFileSystemPropertiesServiceProviderFactory
{
    [Import]
    private IComponentCompositionService m_compositionService;

    [Import]
    private IAzureConnectionService m_connectionService;

    public FileSystemPropertiesServiceProviderFactory()
    {
    }

    /// <summary>
    /// An invalid project yields false with a null provider. Any node ID, including null, takes the
    /// container branch unless it equals AzureDefaults.SecureServiceName.
    /// </summary>
    public bool TryGetProvider(
        IProject project,
        string fileSystemNodeId,
        out IFileSystemPropertiesServiceProvider provider
        )
    {
        // Initialize...
        provider = null;

        // Verify membership and validity...
        if (!m_connectionService.IsProjectValid(project))
            return false;

        // Determine kind...
        if (fileSystemNodeId == AzureDefaults.SecureServiceName)
        {
            var newProvider = new AzureShareFilePropertiesProvider();
            newProvider.SetProject(project);
            provider = newProvider;
        }
        else
        {
            var newProvider = new BlobContainerPropertiesProvider();
            newProvider.SetProject(project);
            provider = newProvider;
        }

        // Import...
        m_compositionService.SatisfyImportsOnce(provider);

        // Finished...
        return true;
    }
}
