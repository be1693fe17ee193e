using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Google.Contracts.PublicLink;
using JalvaDor.Google.Contracts.PublicLink.UI;

/// <summary>
/// Implements context menu functionality for Google Cloud file system.
/// </summary>
internal sealed class ContextMenuProvider : IFileSystemContextMenuServiceProvider
{
    private IProject project;

    private MenuItemCommand publicLinkCommand;

    private MenuItemGroup menuItemGroup;

    [Import]
    private IGooglePublicLinkService publicLinkService;

    private bool isInitialized;

    [Import]
    private IGooglePublicLinkUIService publicLinkUIService;

    /// <summary>
    /// Creates an empty instnace of file system context menu service provider.
    /// </summary>
    public ContextMenuProvider()
    {
    }

    /// <summary>
    /// Gets project.
    /// </summary>
    /// <returns>
    /// A project.
    /// </returns>
    public IProject GetProject()
    {
        return project;
    }

    /// <summary>
    /// Sets project.
    /// </summary>
    /// <param name="value">
    /// A value.
    /// </param>
    public void SetProject(IProject value)
    {
        if (project == value)
            return;
        project = value;
    }

    /// <summary>
    /// Initializes necessary data.
    /// </summary>
    private void Initialize()
    {
        publicLinkCommand = new MenuItemCommand
        {
            Text = StringTable.GetString(-2010400611),
            KeyGesture = new KeyGestureInfo
            {
                Key = StringTable.GetString(-2010400585),
                Modifiers = StringTable.GetString(-2010400577)
            }
        };
        publicLinkCommand.Executed += OnCommandExecuted;
        menuItemGroup = new MenuItemGroup { Priority = 1 };
        menuItemGroup.ItemCommands = new MenuItemCommand[] { publicLinkCommand, };
        isInitialized = true;
    }

    /// <summary>
    /// Shows the public link UI for a file system node.
    /// </summary>
    private void ShowPublicLink(IProject project, string fileNodeID)
    {
        publicLinkUIService.ShowPublicLinkUI(new GooglePublicLinkRetrievalConfiguration
        {
            FileSystemNodeID = fileNodeID,
            Project = project
        });
    }

    /// <summary>
    /// Gets context menu item groups for nodes.
    /// </summary>
    /// <param name="nodeIDs">
    /// The node IDs.
    /// </param>
    /// <returns>
    /// The context menu item groups for nodes.
    /// </returns>
    public MenuItemGroup[] GetContextMenuItemGroupsForNodes(string[] nodeIDs)
    {
        if (!isInitialized)
            Initialize();
        if (nodeIDs.Length == 1)
        {
            GooglePublicLinkRetrievalConfiguration configuration = new GooglePublicLinkRetrievalConfiguration
            {
                FileSystemNodeID = nodeIDs[0],
                Project = GetProject()
            };
            if (publicLinkService.GetAvailableRetrievalModes(configuration).Length == 0)
            {
                publicLinkCommand.IsEnabled = false;
                publicLinkCommand.IsVisible = false;
            }
            else
            {
                publicLinkCommand.IsEnabled = true;
                publicLinkCommand.IsVisible = true;
            }
        }
        else
        {
            publicLinkCommand.IsEnabled = false;
        }

        return new MenuItemGroup[] { menuItemGroup, };
    }

    /// <summary>
    /// Handles the command.
    /// </summary>
    /// <param name="sender">
    /// A command.
    /// </param>
    /// <param name="e">
    /// An event data.
    /// </param>
    private void OnCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
    {
        FileSystemContextMenuCommandDataContext dataContext = (FileSystemContextMenuCommandDataContext)((MenuItemCommand)sender).DataContext;
        ShowPublicLink(dataContext.Project, dataContext.FileNodeIDs[0]);
    }
}
