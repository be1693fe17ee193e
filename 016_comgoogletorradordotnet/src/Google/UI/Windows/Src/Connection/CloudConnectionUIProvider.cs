/*
 * Runs the connection dialog in create or edit mode, chosen at construction. It fills the dialog's
 * imports and gives it a ProjectState holding that mode and a project: a new one under
 * parameters.Parent, or parameters.Project. On success it writes the state's project back into
 * parameters.
 */
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using System.ComponentModel.Composition;
using System.Windows;

internal sealed class CloudConnectionUIProvider : IEditOrCreateCloudConnectionUIProvider
{
	private ConnectionEditMode _mode;

	[Import]
	private IComponentCompositionService _componentCompositionService;

	[Import]
	private IProjectService _projectService;

	public CloudConnectionUIProvider(ConnectionEditMode mode)
	{
		this._mode = mode;
	}

	public bool ShowEditOrCreateCloudConnectionUI(EditOrCreateCloudConnectionUIParameters parameters)
	{
		CloudConnection.EditOrCreateConnectionDialog dialog = new CloudConnection.EditOrCreateConnectionDialog();
		this._componentCompositionService.SatisfyImportsOnce(dialog);
		ProjectState newState = new ProjectState();
		newState.SetHandle(this._mode);
		ProjectState state = newState;
		// Create mode builds the project and sets its property before the dialog opens.
		if (this._mode == ConnectionEditMode.ModeCreate)
		{
			IProject project = this._projectService.CreateProject(parameters.Parent);
			((IProjectPropertyGroupContainer)project).SetProperty(StringTable.GetString(-2010399047), StringTable.GetString(-2010399145));
			state.SetProject(project);
		}
		else
		{
			state.SetProject(parameters.Project);
		}
		dialog.SetContext(state);
		// The owner falls back to the main window when DialogOwner is not a Window.
		dialog.Owner = (parameters.DialogOwner as Window ?? Application.Current.MainWindow);
		// Success needs both an accepted dialog and a ready state.
		if (dialog.ShowDialog().Value && state.GetIsReady())
		{
			parameters.Project = state.GetProject();
			return true;
		}
		return false;
	}
}
