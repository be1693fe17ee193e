/*
 * Provides the About box and adds an About entry to the main menu's Help part. ShowAboutBox builds
 * an AboutWindow, fills its imports, loads product info and passes the window to the shell as a
 * modal dialog. The menu command's Executed handler calls the same method, so the menu path and
 * direct calls behave identically.
 */
using System.ComponentModel.Composition;
using System.Windows;

using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.Menu;

using Properties = JalvaDor.UI.Windows.Properties;

namespace App.Shell
{
    [Export(typeof(IAboutBoxService))]
    [Export(typeof(IMainMenuItemsProvider))]
    internal sealed class AboutBoxService : IAboutBoxService, IMainMenuItemsProvider
    {
        [Import]
        private IComponentCompositionService compositionService = null;

        [Import]
        private IShellService shellService = null;

        public void ShowAboutBox()
        {
            var dialog = new Dialogs.AboutWindow();
            // Imports are filled before LoadProductInfo runs, so that call can already use them.
            this.compositionService.SatisfyImportsOnce(dialog);
            dialog.LoadProductInfo();

            var showDialogParameters = new ShowDialogParameters
            {
                Dialog = dialog
            };
            shellService.ShowModalDialog(showDialogParameters);
        }

        public void PopulateMainMenu(IMainMenuService menuService)
        {
            var aboutMenuItem = new MenuItemCommand
            {
                Text = Properties.Resources.AboutMenuItemText
            };
            aboutMenuItem.Executed += aboutMenuItem_Executed;

            // This group has priority 50, while the update service's Help group uses 10. The two
            // values set this group's place in Help relative to the update item.
            var helpMenuItemGroup = new MenuItemGroup
            {
                Priority = 50,
                ItemCommands = new[]
                {
                    aboutMenuItem
                }
            };

            menuService.AddMenuItemGroup(StandardMainMenuPartIDs.Help, helpMenuItemGroup);
        }

        private void aboutMenuItem_Executed(object sender, MenuItemCommandExecutedEventArgs e)
        {
            this.ShowAboutBox();
        }
    }
}
