using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.FileSystem.UI.ContextMenu
{
    /// <summary>
    /// The file system context menu service interface.
    /// </summary>
    public interface IFileSystemContextMenuService
    {
        /// <summary>
        /// Gets the context menu item groups for nodes.
        /// </summary>
        /// <param name="ui">The UI to provide context menu items for.</param>
        /// <param name="nodeIDs">The node ids.</param>
        /// <returns>The context menu item groups.</returns>
        MenuItemGroup[] GetContextMenuItemGroupsForNodes(IFileSystemUI ui, string[] nodeIDs);
    }
}
