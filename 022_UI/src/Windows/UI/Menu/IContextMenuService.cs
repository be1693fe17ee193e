/*
 * Contract building a WPF ContextMenu from an array of menu item groups and a data context object.
 */
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Windows.Contracts.UI.Menu {
    public interface IContextMenuService {
        ContextMenu MakeContextMenu(MenuItemGroup[] groups, object dataContext);
    }
}
