/*
 * Declares a service that runs a menu command against the given menu item groups and data context,
 * found either by numeric command ID or by key gesture.
 */
using System.Windows;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;

namespace JalvaDor.Windows.Contracts.Ui.Menu
{
    public interface IMenuService
    {
        bool ExecuteMenuCommand(int commandID, MenuItemGroup[] groups, object dataContext);
        bool ExecuteMenuCommand(KeyGestureInfo gesture, MenuItemGroup[] groups, object dataContext);
        /// <summary>
        /// Same as the gesture overload above, but also hands back a MenuItemCommand through the
        /// out parameter.
        /// </summary>
        bool ExecuteMenuCommand(KeyGestureInfo gesture, MenuItemGroup[] groups, object dataContext, out MenuItemCommand command);
    }
}
