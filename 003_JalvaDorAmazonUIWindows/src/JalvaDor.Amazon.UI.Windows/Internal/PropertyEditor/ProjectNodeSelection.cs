using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Contracts.Projects;


/// <summary>
/// Holds a project together with a selection of its Amazon file system nodes.
/// </summary>
internal sealed class ProjectNodeSelection
{
    #region Fields

    private IProject _project;
    private IAmazonFileSystemNode[] _nodes;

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
    /// Gets the selected nodes.
    /// </summary>
    public IAmazonFileSystemNode[] Nodes()
    {
        return _nodes;
    }

    /// <summary>
    /// Sets the selected nodes.
    /// </summary>
    public void Nodes(IAmazonFileSystemNode[] nodes)
    {
        _nodes = nodes;
    }

    #endregion
}
