/*
 * Gives grouped context menu items for node ids, with no UI argument.
 */
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemContextMenuServiceProvider
    {
        MenuItemGroup[] GetContextMenuItemGroupsForNodes(string[] nodeIds);
    }
}
