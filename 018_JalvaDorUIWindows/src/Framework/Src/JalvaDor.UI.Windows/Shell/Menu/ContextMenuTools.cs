/*
 * Builds WPF context menus from prioritized groups of menu item commands and is exported through
 * MEF as the context menu service. MakeContextMenu creates the menu and hands it to MakeMenu,
 * which orders the groups, skips invisible commands, refreshes their enabled state and adds one
 * MenuItem per command. MakeMenuItem recurses back into MakeMenu for child groups to build
 * submenus. Each MenuItem keeps its command in Tag, so the click and check handlers can map UI
 * events back to the command, which by then already holds the data context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.Commands;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Windows.Contracts.UI.Menu;

namespace App.Shell
{
    [Export(typeof(IContextMenuService))]
    internal sealed class ContextMenuBuilder : IContextMenuService
    {
        #region Private methods

        private MenuItem MakeMenuItem(MenuItemCommand mnu, object dataContext)
        {
            // The command keeps the data context so that OnContexMenuItemClicked can pass it to
            // Execute later.
            mnu.DataContext = dataContext;
            
            var mnuParentItem = new MenuItem
            {
                Icon = mnu.Image,
                Tag = mnu,
                IsCheckable = mnu.IsCheckable,
                IsEnabled = mnu.IsEnabled
            };

            // The default item gets a bold Run header, and other items get plain text.
            if (!mnu.IsDefault)
            {
                mnuParentItem.Header = mnu.Text;

            }
            else
                mnuParentItem.Header = new Run(mnu.Text) { FontWeight = FontWeights.Bold };


            // Checkable items report state through Checked and Unchecked, while other items
            // execute on Click.
            if (mnu.IsCheckable)
            {
                mnuParentItem.IsChecked = mnu.IsChecked;
                mnuParentItem.Checked += OnContextMenuItemCheckChanged;
                mnuParentItem.Unchecked += OnContextMenuItemCheckChanged;
            }
            else
            {
                mnuParentItem.Click += OnContexMenuItemClicked;
            }

            if (mnu.KeyGesture != null)
            {
                // Enum.Parse throws if the name is not a Key member; for example, "F5" becomes
                // Key.F5.
                Key intKey = (Key)Enum.Parse(typeof(Key), mnu.KeyGesture.Key);
                if (mnu.KeyGesture.Modifiers != null)
                {
                    // A comma-separated value such as "Control, Shift" parses into combined
                    // modifier flags.
                    ModifierKeys intModifierKeys = (ModifierKeys)Enum.Parse(typeof(ModifierKeys), mnu.KeyGesture.Modifiers);
                    KeyGesture newKeyGesture = new KeyGesture(intKey, intModifierKeys);
                    // Only the display text is set, with any "Control" shortened to "Ctrl"; this
                    // does not bind the gesture to input.
                    mnuParentItem.InputGestureText = newKeyGesture.GetDisplayStringForCulture(Thread.CurrentThread.CurrentCulture).Replace("Control", "Ctrl");
                }
                else
                {
                    KeyGesture newKeyGesture = new KeyGesture(intKey);
                    mnuParentItem.InputGestureText = newKeyGesture.GetDisplayStringForCulture(Thread.CurrentThread.CurrentCulture).Replace("Control", "Ctrl");
                }
            }


            if (mnu.ChildItems != null)
            {
                MakeMenu(mnuParentItem, mnu.ChildItems, dataContext);
            }

            return mnuParentItem;
        }

        void OnContexMenuItemClicked(object sender, RoutedEventArgs e)
        {
            // Click bubbles up from submenu items, so a parent ignores clicks that a child raised.
            if (!ReferenceEquals(e.OriginalSource, sender))
                return;

            MenuItem mnu = sender as MenuItem;
            var item = (MenuItemCommand)mnu.Tag;

            if (item.IsCheckable)
            {
                item.IsChecked = !item.IsChecked;
                return;
            }

            KeyGestureInfo keyGestureInfo = null;
            // Modifiers held at click time travel with the command; for example, a Shift-click
            // sends Modifiers "Shift" and no key.
            var modifierKeys = Keyboard.Modifiers;

            if (modifierKeys != ModifierKeys.None)
            {
                keyGestureInfo = new KeyGestureInfo
                {
                    Modifiers = modifierKeys.ToString(),
                };
            }

            item.Execute(new MenuItemCommandExecutedEventArgs() { DataContext = item.DataContext, Origin = CommandExecutionOrigin.PopupMenu, OriginKeyGesture = keyGestureInfo });
        }

        private void OnContextMenuItemCheckChanged(object sender, RoutedEventArgs e)
        {
            MenuItem sendingMenuItem = (MenuItem) sender;
            MenuItemCommand command = (MenuItemCommand) sendingMenuItem.Tag;
            // Copies the toggle state of the WPF item back onto its command.
            command.IsChecked = sendingMenuItem.IsChecked;
        }
        #endregion

        #region IContextMenuService

        public ContextMenu MakeContextMenu(MenuItemGroup[] itemGroups, object dataContext)
        {
            ContextMenu contextMenu = new ContextMenu();
            MakeMenu(contextMenu, itemGroups, dataContext);
            return contextMenu;
        }

        private void MakeMenu(ItemsControl mnu, MenuItemGroup[] itemGroups, object dataContext)
        {
            var orderedList = new List<MenuItemGroup>(itemGroups);
            // Groups go in ascending Priority. List.Sort is unstable, so groups with equal
            // priority may not keep their input order.
            orderedList.Sort((x, y) => x.Priority < y.Priority ? -1 : (x.Priority > y.Priority ? 1 : 0));

            int i;
            for (i = 0; i < orderedList.Count; i++)
            {
                int k = 0;
                foreach (MenuItemCommand mnuItem in orderedList[i].ItemCommands)
                {
                    if (!mnuItem.IsVisible)
                        continue;

                    // The enabled delegate runs once, when the menu is built, and not again while
                    // the menu is open.
                    if (mnuItem.SupportsIsEnabledDelegate)
                        mnuItem.IsEnabled = mnuItem.IsEnabledDelegate(mnuItem);

                    k++;
                    MenuItem item = MakeMenuItem(mnuItem, dataContext);
                    mnu.Items.Add(item);
                }

                // k counts the visible items. For groups A (2 visible), B (0) and C (1), the
                // result is A's items, a separator, then C's item.
                if (k > 0)
                {
                    if (i < orderedList.Count - 1)
                    {
                        Separator separator = new Separator();
                        mnu.Items.Add(separator);
                    }
                }
            }
        }
        #endregion
    }
}
