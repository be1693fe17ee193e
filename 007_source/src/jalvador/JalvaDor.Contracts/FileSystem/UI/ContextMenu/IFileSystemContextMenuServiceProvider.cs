using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.FileSystem.UI.ContextMenu
{
    /// <summary>
    /// The file system context menu service provider interface.
    /// </summary>
    public interface IFileSystemContextMenuServiceProvider
    {
        /// <summary>
        /// Gets the context menu item groups for nodes.
        /// </summary>
        /// <param name="nodeIDs">The node ids.</param>
        /// <returns></returns>
        MenuItemGroup[] GetContextMenuItemGroupsForNodes(string[] nodeIDs);
    }
}
