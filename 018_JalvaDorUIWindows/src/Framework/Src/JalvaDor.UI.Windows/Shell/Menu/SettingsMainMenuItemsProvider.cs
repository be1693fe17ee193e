/*
 * Adds a Settings entry to the Edit menu and opens the settings dialog. PopulateMainMenu builds a
 * group holding one command and wires its Executed event to a handler that calls
 * ShowEditSettingsUI. The same method serves callers of ISettingsEditingService.
 */
using System.ComponentModel.Composition;
using System.Windows;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Settings.UI;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Framework.Globalization;
using Localization = JalvaDor.Framework.Globalization.Localization;
using Dialogs;

namespace App.Shell
{
    [Export(typeof(IMainMenuItemsProvider))]
    internal sealed class SettingsMenuProvider : IMainMenuItemsProvider, ISettingsEditingService
    {
        #region Dependencies

        [Import]
        private IComponentCompositionService ComponentCompositionService { get; set; }

        #endregion

        #region IMainMenuItemsProvider

        public void PopulateMainMenu(IMainMenuService mainMenuService)
        {
            // Priority orders this group among the other groups added to the same menu part; the
            // ordering rule belongs to the menu service.
            var itemGroup = new MenuItemGroup
            {
                Priority = 2000
            };

            var mnuPropertiesCommand = new MenuItemCommand
            {
                Text = Localization.SettingsText,
            };
            // The subscription keeps this provider alive as long as the command. Each
            // PopulateMainMenu call creates a new command and handler.
            mnuPropertiesCommand.Executed += OnSettingsCommandExecuted;

            itemGroup.ItemCommands = new MenuItemCommand[] { mnuPropertiesCommand };
            // The group is placed in the part identified by StandardMainMenuPartIDs.Edit.
            mainMenuService.AddMenuItemGroup(StandardMainMenuPartIDs.Edit, itemGroup);
        }

        #endregion

        #region ISettingsEditingService

        public void ShowEditSettingsUI()
        {
            SettingsDialog propertiesUI = new SettingsDialog();
            ComponentCompositionService.SatisfyImportsOnce(propertiesUI);
            // Setting Owner keeps the dialog tied to the application's main window. ShowDialog
            // blocks until the dialog closes, and its result is ignored.
            propertiesUI.Owner = Application.Current.MainWindow;
            propertiesUI.ShowDialog();
        }

        #endregion

        #region EventHandlers

        private void OnSettingsCommandExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            ShowEditSettingsUI();
        }
        #endregion
    }
}
