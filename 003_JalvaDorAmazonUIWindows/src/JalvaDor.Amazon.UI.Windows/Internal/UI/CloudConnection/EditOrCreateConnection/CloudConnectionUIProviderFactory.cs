/*
 * Picks the Amazon connection dialog provider for the create and edit flows. Creation is offered
 * only when the requested cloud provider ID equals the Amazon support service's cloud type ID.
 * Editing is offered only when the solution item is a project that the connection service accepts.
 * Each success returns a new CloudConnectionUIProvider set to the matching mode, with its imports
 * filled by the composition service.
 */
using System.ComponentModel.Composition;
using System;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Amazon.Contracts.Support;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;


/// <summary>
/// An implementation of the <see cref="IEditOrCreateCloudConnectionUIProviderFactory"/> interface
/// for the Amazon cloud service.
/// </summary>
[Export(typeof(IEditOrCreateCloudConnectionUIProviderFactory))]
internal sealed class CloudConnectionUIProviderFactory : IEditOrCreateCloudConnectionUIProviderFactory
{
    #region Fields

    [Import]
    private IAmazonCloudSupportService _cloudSupportService = null;
    [Import]
    private IAmazonConnectionService _cloudConnectionService = null;
    [Import]
    private IComponentCompositionService _compositionService = null;

    #endregion

    #region IEditOrCreateCloudConnectionUIProviderFactory Members

    /// <summary>
    /// Tries to get the create cloud connection UI provider.
    /// </summary>
    public bool TryGetCreateCloudConnectionUIProvider(string cloudProviderID, out IEditOrCreateCloudConnectionUIProvider editOrCreateCloudConnectionUIProvider)
    {
        // The out value is cleared first, so every false return leaves it null.
        editOrCreateCloudConnectionUIProvider = null;
        // Equals is called on the service's ID, so a null cloudProviderID fails the match instead
        // of throwing.
        if (!_cloudSupportService.CloudTypeID.Equals(cloudProviderID))
            return false;

        editOrCreateCloudConnectionUIProvider = new CloudConnectionUIProvider(EditOrCreateConnectionMode.Create);
        _compositionService.SatisfyImportsOnce(editOrCreateCloudConnectionUIProvider);
        return true;
    }

    /// <summary>
    /// Tries to get the edit cloud connection UI provider.
    /// </summary>
    public bool TryGetEditCloudConnectionUIProvider(ISolutionItem item, out IEditOrCreateCloudConnectionUIProvider editOrCreateCloudConnectionUIProvider)
    {
        editOrCreateCloudConnectionUIProvider = null;
        // A null item or one that is not a project fails the cast and is declined before the
        // connection service is asked.
        var project = item as IProject;
        if (project == null)
            return false;

        if (!_cloudConnectionService.IsProjectValid(project))
            return false;

        editOrCreateCloudConnectionUIProvider = new CloudConnectionUIProvider(EditOrCreateConnectionMode.Edit);
        _compositionService.SatisfyImportsOnce(editOrCreateCloudConnectionUIProvider);
        return true;
    }
    #endregion

}
