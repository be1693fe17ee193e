/*
 * Exported factory that hands out CloudConnectionUIProvider instances. It gives a create-mode
 * provider only when the requested cloud type ID equals the support service's, and an edit-mode
 * provider only for a solution item that is an IProject the connection service accepts. Each
 * provider is created here with new, so its own [Import] fields are filled here too.
 */
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Google.Contracts.Support;
using System.ComponentModel.Composition;

[Export(typeof(IEditOrCreateCloudConnectionUIProviderFactory))]
internal sealed class EditOrCreateCloudConnectionUIProviderFactory : IEditOrCreateCloudConnectionUIProviderFactory
{
	[Import]
	private IGoogleCloudSupportService _supportService;

	[Import]
	private IGoogleConnectionService _connectionService;

	[Import]
	private IComponentCompositionService _componentCompositionService;

	public EditOrCreateCloudConnectionUIProviderFactory()
	{
	}

	public bool TryGetCreateCloudConnectionUIProvider(string cloudTypeID, out IEditOrCreateCloudConnectionUIProvider provider)
	{
		// Every false return leaves provider null.
		provider = null;
		// Equals is called on the service's ID, so a null cloudTypeID simply fails the match.
		if (!this._supportService.CloudTypeID.Equals(cloudTypeID))
		{
			return false;
		}
		provider = new CloudConnectionUIProvider(ConnectionEditMode.ModeCreate);
		this._componentCompositionService.SatisfyImportsOnce(provider);
		return true;
	}

	public bool TryGetEditCloudConnectionUIProvider(ISolutionItem solutionItem, out IEditOrCreateCloudConnectionUIProvider provider)
	{
		provider = null;
		IProject project = solutionItem as IProject;
		if (project == null)
		{
			return false;
		}
		if (!this._connectionService.IsProjectValid(project))
		{
			return false;
		}
		provider = new CloudConnectionUIProvider(ConnectionEditMode.ModeEdit);
		this._componentCompositionService.SatisfyImportsOnce(provider);
		return true;
	}
}
