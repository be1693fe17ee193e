/*
 * Supplies Azure connection UI providers to the composition container. For creating, it accepts
 * only the cloud type that equals the Azure support service's CloudTypeID. For editing, it accepts
 * only a project that the Azure connection service judges valid. Each provider is built with new
 * and then has its imports filled by the composition service before it is handed back, so a caller
 * never receives one with unset imports.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Support;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;

[Export(typeof(IEditOrCreateCloudConnectionUIProviderFactory))]
internal sealed class CloudConnectionUIProviderFactory : IEditOrCreateCloudConnectionUIProviderFactory
{
    [Import]
    private IAzureCloudSupportService m_azureCloudSupportService;

    [Import]
    private IAzureConnectionService m_azureConnectionService;

    [Import]
    private IComponentCompositionService m_componentCompositionService;

    public CloudConnectionUIProviderFactory()
    {
    }

    /// <summary>
    /// Any other cloud type yields false with a null provider; a matching type gets a provider in
    /// New mode.
    /// </summary>
    public bool TryGetCreateCloudConnectionUIProvider(
        string cloudType,
        out IEditOrCreateCloudConnectionUIProvider provider
        )
    {
        // Initialize...
        provider = null;

        // Check to see if a creator is supported...
        if (!m_azureCloudSupportService.CloudTypeID.Equals(cloudType))
            return false;

        // Create...
        provider = new EditOrCreateCloudConnectionUIProvider(ConnectionEditMode.New);
        m_componentCompositionService.SatisfyImportsOnce(provider);

        // Finished...
        return true;
    }

    public bool TryGetEditCloudConnectionUIProvider(ISolutionItem item, out IEditOrCreateCloudConnectionUIProvider provider)
    {
        // Initialize...
        provider = null;

        // Any item that is not an IProject, including null, fails here before the connection
        // service is consulted.
        var project = item as IProject;
        if (project == null)
            return false;

        // Check to see if an editor is supported...
        if (!m_azureConnectionService.IsProjectValid(project))
            return false;

        // Create...
        provider = new EditOrCreateCloudConnectionUIProvider(ConnectionEditMode.Update);
        m_componentCompositionService.SatisfyImportsOnce(provider);

        // Finished...
        return true;
    }
}
