/*
 * Shows the Amazon connection dialog to create a new project or to edit an existing one, depending
 * on the mode fixed at construction. The provider builds a ProjectEditState and fills it with that
 * mode. In create mode the project is a freshly created temporary project under the given parent,
 * and otherwise it is the caller's project. The state is then handed to the view. Only a true
 * dialog result together with the state's confirmed flag, read after the dialog closes, writes the
 * state's project back into the parameters and returns true.
 */
using System.ComponentModel.Composition;
using System.Windows;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.UI.Windows.Presentation.Projects;
using System.Windows.Controls;
using JalvaDor.UI.Windows.Presentation.Controls;
using DirectoryCreation;


/// <summary>
/// An implementation of the <see cref="IEditOrCreateCloudConnectionUIProvider"/> interface
/// for the Amazon cloud service.
/// </summary>
internal sealed class CloudConnectionUIProvider : IEditOrCreateCloudConnectionUIProvider
{
    #region Fields

    private EditOrCreateConnectionMode _mode;

    [Import]
    private IComponentCompositionService _compositionService = null;

    [Import]
    private IProjectService _projectService = null;
    #endregion

    #region Constructor


    public CloudConnectionUIProvider(EditOrCreateConnectionMode mode)
    {
        _mode = mode;
    }
    #endregion

    #region  Methods

    public bool ShowEditOrCreateCloudConnectionUI(EditOrCreateCloudConnectionUIParameters parameters)
    {
        var view = new AmazonEditOrCreateConnectionView();
        _compositionService.SatisfyImportsOnce(view);

        var initialParameters = new ProjectEditState();
        initialParameters.Mode(_mode);
        if (_mode == EditOrCreateConnectionMode.Create)
        {
            var project = _projectService.CreateProject(parameters.Parent);
            ((IProjectPropertyGroupContainer)project).SetProperty(ProjectPropertyNames.TemporaryProject, ProjectPropertyValues.TemporaryProjectBoolean);
            initialParameters.Project(project);
        }
        else
        {
            initialParameters.Project(parameters.Project);
        }

        view.SetParameters(initialParameters);
        // If the caller gave no WPF Window as owner, the application's main window is used
        // instead.
        view.Owner = parameters.DialogOwner as Window ?? Application.Current.MainWindow;
        if (view.ShowDialog().Value && initialParameters.IsConfirmed())
        {
            parameters.Project = initialParameters.Project();
            return true;
        }
        return false;
    }
    #endregion

}
