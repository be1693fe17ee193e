// The items a file view's context menu gets from the storages: the menu groups of every provider whose factory
// takes the view (IFileSystemContextMenuServiceProviderFactory parts), in the order of the factories' priorities.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Menu;
using JalvaDor.Contracts.Shell.Menu;

namespace App.Shell
{
    [Export(typeof(IFileSystemContextMenuService))]
    internal sealed class FileSystemContextMenuService : IFileSystemContextMenuService
    {
        [Import]
        private IComponentCompositionService compositionService;

        public MenuItemGroup[] GetContextMenuItemGroupsForNodes(IFileSystemUI ui, string[] nodeIDs)
        {
            var groups = new List<MenuItemGroup>();
            foreach (IFileSystemContextMenuServiceProviderFactory factory in compositionService.ResolveAll<IFileSystemContextMenuServiceProviderFactory>().OrderBy(f => f.Priority))
            {
                IFileSystemContextMenuServiceProvider provider;
                if (!factory.TryGetProvider(ui, out provider))
                    continue;
                MenuItemGroup[] providerGroups = provider.GetContextMenuItemGroupsForNodes(nodeIDs);
                if (providerGroups != null)
                    groups.AddRange(providerGroups);
            }
            return groups.ToArray();
        }
    }
}
