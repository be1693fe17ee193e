/*
 * Adds a help group to the main menu when the shell asks this provider to populate it. One command
 * opens an address from the resource table through the shell service; the other shows the software
 * update check UI. Both commands are wired to this instance's handlers before the group is handed
 * to the menu service, so the menu items keep the provider referenced.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.SoftwareUpdate;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Shell;

namespace App.Shell
{
	[Export(typeof(IMainMenuItemsProvider))]
	internal sealed class MainMenuItemsProvider : IMainMenuItemsProvider
	{
		#region Constructors

		public MainMenuItemsProvider()
		{
		}

		#endregion

		#region Private Default Payload

		[Import]
		private ISoftwareUpdateUiService _softwareUpdateUIService;

		[Import]
		private IComponentCompositionService _componentCompositionService;

		/// <summary>
		/// Lazy, so the shell service is only resolved the first time the help command runs.
		/// </summary>
		[Import]
		private Lazy<IShellService> _shellServiceCell;

		#endregion

		#region IMainMenuItemsProvider Members

		public void PopulateMainMenu(IMainMenuService mainMenuService)
		{
			PopulateHelpMenu(mainMenuService);
		}

		#endregion

		#region Private Methods

		private void PopulateHelpMenu(IMainMenuService mainMenuService)
		{
			// The text, the shortcut key and, in the handler, the target address all come from the
			// resource table by numeric ID.
			MenuItemCommand onlineHelpCommand = new MenuItemCommand
			{
				Text = ResourceStrings.GetString(1711094454),
				KeyGesture = new KeyGestureInfo
				{
					Key = ResourceStrings.GetString(1711094598)
				}
			};
			onlineHelpCommand.Executed += OnOnlineHelpExecuted;

			MenuItemCommand checkForUpdatesCommand = new MenuItemCommand
			{
				Text = ResourceStrings.GetString(1711094650)
			};
			checkForUpdatesCommand.Executed += OnCheckForUpdatesExecuted;

			MenuItemGroup helpGrouping = new MenuItemGroup
			{
				Priority = 0,
				ItemCommands = new MenuItemCommand[] { onlineHelpCommand, checkForUpdatesCommand }
			};

			// Both commands go in as one group, in array order, under the standard Help part ID.
			mainMenuService.AddMenuItemGroup(StandardMainMenuPartIDs.Help, helpGrouping);
		}

		private void OnOnlineHelpExecuted(object sender, MenuItemCommandExecutedEventArgs e)
		{
			_shellServiceCell.Value.OpenUri(ResourceStrings.GetString(1711094533));
		}

		private void OnCheckForUpdatesExecuted(object sender, MenuItemCommandExecutedEventArgs e)
		{
			_softwareUpdateUIService.ShowCheckForUpdatesUI();
		}

		#endregion
	}
}
