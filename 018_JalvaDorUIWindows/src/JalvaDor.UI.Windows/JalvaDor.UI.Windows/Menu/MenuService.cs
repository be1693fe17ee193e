/*
 * Finds and runs a menu command within a tree of menu item groups, matching it either by key
 * gesture or by numeric ID. The public overloads walk each group's item commands in order and hand
 * each one to a private recursive overload. That overload tests the item and then searches its
 * child groups depth-first, so the first enabled match in tree order wins. A matching checkable
 * item has its checked state toggled rather than being executed. Key gesture comparison is
 * delegated to the imported key gesture service, which composition must supply before any gesture
 * lookup.
 */
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Shell.Commands;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Windows.Contracts.UI.Menu;

namespace App.Shell
{
	[
		Export(typeof(IMenuService))
	]
	internal sealed class MenuCommandService : IMenuService
	{
		#region Construction

		public MenuCommandService()
		{
		}

		#endregion


		#region Implementation

		#region Private Methods

		private bool ExecuteMenuCommand(KeyGestureInfo keyGesture, MenuItemCommand itemCommand, object context)
		{
			var itemCommandKeyGesture = itemCommand.KeyGesture;

			// A null primary gesture cannot match, but the alternative gestures are still checked.
			bool match = itemCommandKeyGesture != null && m_KeyGestureService.AreKeyGesturesEqual(itemCommandKeyGesture, keyGesture);
			bool hasAltMatch = false;
			if (itemCommand.AlternativeKeyGestures != null)
			{
				foreach (var altKeyGesture in itemCommand.AlternativeKeyGestures)
				{
					if (m_KeyGestureService.AreKeyGesturesEqual(altKeyGesture, keyGesture))
					{
						hasAltMatch = true;
						break;
					}
				}
			}

			// A matching item that is disabled does not end the search; its children are still
			// searched below.
			if (itemCommand.IsEnabled && (match || hasAltMatch))
			{
				// The caller's context is stored on the item in both the toggle and the execute
				// branch.
				itemCommand.DataContext = context;

				if (itemCommand.IsCheckable)
				{
					itemCommand.IsChecked = !itemCommand.IsChecked;
				}
				else
				{
					itemCommand.Execute(new MenuItemCommandExecutedEventArgs { DataContext = context, Origin = CommandExecutionOrigin.KeyGesture, OriginKeyGesture = keyGesture });
				}

				return true;
			}

			// Each child group contributes its own item commands, and recursion stops at the first
			// match.
			if (itemCommand.ChildItems != null)
			{
				foreach (var c in itemCommand.ChildItems)
				{
					foreach (var ic in c.ItemCommands)
					{
						if (ExecuteMenuCommand(keyGesture, ic, context))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private bool ExecuteMenuCommand(int commandID, MenuItemCommand itemCommand, object context)
		{
			if (itemCommand.IsEnabled && commandID == itemCommand.ID)
			{
				itemCommand.DataContext = context;

				if (itemCommand.IsCheckable)
				{
					itemCommand.IsChecked = !itemCommand.IsChecked;
				}
				else
				{
					itemCommand.Execute(new MenuItemCommandExecutedEventArgs { DataContext = context, Origin = CommandExecutionOrigin.Menu });
				}

				return true;
			}

			if (itemCommand.ChildItems != null)
			{
				foreach (var c in itemCommand.ChildItems)
				{
					foreach (var ic in c.ItemCommands)
					{
						if (ExecuteMenuCommand(commandID, ic, context))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		#endregion
		#region IMenuService

		public bool ExecuteMenuCommand(KeyGestureInfo keyGesture, MenuItemGroup[] itemGroups, object context)
		{
			// The matched top-level item is not needed here and is discarded.
			MenuItemCommand dummyItemCommandIn;

			return ExecuteMenuCommand(keyGesture, itemGroups, context, out dummyItemCommandIn);
		}

		/// <summary>
		/// itemCommandIn receives the top-level item whose subtree held the match, not necessarily
		/// the matched item. For example, if a gesture matches a child under a top-level Edit item,
		/// itemCommandIn is the Edit item.
		/// </summary>
		public bool ExecuteMenuCommand(KeyGestureInfo keyGesture, MenuItemGroup[] itemGroups, object context, out MenuItemCommand itemCommandIn)
		{
			itemCommandIn = null;

			foreach (var g in itemGroups)
			{
				foreach (var ic in g.ItemCommands)
				{
					if (ExecuteMenuCommand(keyGesture, ic, context))
					{
						itemCommandIn = ic;
						return true;
					}
				}
			}

			return false;
		}

		public bool ExecuteMenuCommand(int commandID, MenuItemGroup[] itemGroups, object context)
		{
			foreach (var g in itemGroups)
			{
				foreach (var ic in g.ItemCommands)
				{
					if (ExecuteMenuCommand(commandID, ic, context))
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion

		#endregion


		#region Dependencies

		[Import]
		private IKeyGestureService m_KeyGestureService;

		#endregion
	}
}
