using System.ComponentModel.Composition;
using System.Windows;
using App.Connections;
using JalvaDor.Azure.Contracts;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;

internal sealed class EditOrCreateCloudConnectionUIProvider : IEditOrCreateCloudConnectionUIProvider
{
	#region Private Fields

	private ConnectionEditMode cloudSetupMode;

	[Import]
	private IComponentCompositionService compositionService = null;

	[Import]
	private IProjectService projectService = null;

	#endregion

	#region Public Constructors

	public EditOrCreateCloudConnectionUIProvider(ConnectionEditMode cloudSetupMode)
	{
		this.cloudSetupMode = cloudSetupMode;
	}

	#endregion

	#region IEditOrCreateCloudConnectionUIProvider

	public bool ShowEditOrCreateCloudConnectionUI(
		EditOrCreateCloudConnectionUIParameters parameters
		)
	{
		var dialog = new AzureConnectionWindow();

		compositionService.SatisfyImportsOnce(dialog);

		var context = new ConnectionEditState();

		context.SetConnection(cloudSetupMode);

		if (cloudSetupMode == ConnectionEditMode.New)
		{
			var project = projectService.CreateProject(parameters.Parent);

			((IProjectPropertyGroupContainer)project).SetProperty(ProjectPropertyNames.CloudProviderName, AzureDefaults.ProviderName);

			context.SetProject(project);
		}
		else
		{
			context.SetProject(parameters.Project);
		}

		dialog.ProjectTarget(context);

		dialog.Owner =
			parameters.DialogOwner as Window
			??
			Application.Current.MainWindow;

		if (
			dialog.ShowDialog().Value &&
			context.IsValid()
			)
		{
			parameters.Project = context.GetProject();

			return true;
		}
		else
		{
			return false;
		}
	}

	#endregion
}
