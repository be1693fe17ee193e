/*
 * Builds grouped context menu items for the given node ids within a file system UI.
 */
using JalvaDor.Contracts.FileSystem.UI;
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemContextMenuService
    {
        MenuItemGroup[] GetContextMenuItemGroupsForNodes(IFileSystemUI ui, string[] nodeIds);
    }
}
