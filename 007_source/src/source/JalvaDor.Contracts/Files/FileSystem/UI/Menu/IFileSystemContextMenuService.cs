/*
 * Builds context menu item groups for given node IDs in a file system UI.
 */
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Menu
{
    public interface IFileSystemContextMenuService
    {
		MenuItemGroup[] GetContextMenuItemGroupsForNodes(IFileSystemUI ui, string[] nodeIDs);
	}
}
