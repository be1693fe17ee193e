/*
 * Builds context menu item groups for given node IDs.
 */
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Contracts.Files.FileSystem.UI.Menu
{
    public interface IFileSystemContextMenuServiceProvider
    {
		MenuItemGroup[] GetContextMenuItemGroupsForNodes(string[] nodeIDs);
	}
}
