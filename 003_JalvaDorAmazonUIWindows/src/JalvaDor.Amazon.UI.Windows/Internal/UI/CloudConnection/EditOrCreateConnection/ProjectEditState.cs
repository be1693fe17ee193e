using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.Projects;


/// <summary>
/// Carries the state of a connection being created or edited.
/// </summary>
internal sealed class ProjectEditState
{
    #region Fields

    private IProject _project;
    private EditOrCreateConnectionMode _mode;
    private bool _isConfirmed;

    #endregion

    #region Methods

    /// <summary>
    /// Gets the project.
    /// </summary>
    public IProject Project()
    {
        return _project;
    }

    /// <summary>
    /// Sets the project.
    /// </summary>
    public void Project(IProject project)
    {
        _project = project;
    }

    /// <summary>
    /// Gets the edit mode.
    /// </summary>
    public EditOrCreateConnectionMode Mode()
    {
        return _mode;
    }

    /// <summary>
    /// Sets the edit mode.
    /// </summary>
    public void Mode(EditOrCreateConnectionMode mode)
    {
        _mode = mode;
    }

    /// <summary>
    /// Gets whether the changes were confirmed.
    /// </summary>
    public bool IsConfirmed()
    {
        return _isConfirmed;
    }

    /// <summary>
    /// Sets whether the changes were confirmed.
    /// </summary>
    public void IsConfirmed(bool isConfirmed)
    {
        _isConfirmed = isConfirmed;
    }

    #endregion
}
