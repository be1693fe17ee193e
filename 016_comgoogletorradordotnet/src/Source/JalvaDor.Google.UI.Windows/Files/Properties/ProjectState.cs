/*
 * Holds a project, a ConnectionEditMode value and a ready flag behind plain get/set pairs, with no
 * validation or change notification.
 */
#region Using Directives

using JalvaDor.Contracts.Projects;

#endregion

internal sealed class ProjectState
{
    private IProject project;
    private ConnectionEditMode handle;
    /// <summary>
    /// Starts false; nothing here ties it to whether a project has been set.
    /// </summary>
    private bool isReady;

    public IProject GetProject()
    {
        return project;
    }

    public void SetProject(IProject value)
    {
        project = value;
    }

    public ConnectionEditMode GetHandle()
    {
        return handle;
    }

    public void SetHandle(ConnectionEditMode value)
    {
        handle = value;
    }

    public bool GetIsReady()
    {
        return isReady;
    }

    public void SetIsReady(bool value)
    {
        isReady = value;
    }
}
