/*
 * Builds and maintains the shell window's main menu: it fills the File, Edit, View and Help parts,
 * turns MenuItemCommand objects into WPF menu items, and wires key gestures to them. Initialize
 * must run first, because it stores the window, fills the part tables and subscribes to the
 * shell's Idle event. AddMenuItemGroup then inserts command groups either into a named part or as
 * top-level menus between View and Help. On each idle pass, the enabled and checked state of every
 * created item is read back from its command. MenuItemCommandAdapter lets keyboard bindings run
 * the same commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;

namespace App.Shell
{
    [Export]
    [Export(typeof(IMainMenuService))]
    sealed partial class MainMenuController : IMainMenuService, IDisposable
    {
        private ShellWindow shellWindow;

        /// <summary>
        /// Supplied by MEF composition, so it must be set before Initialize subscribes to Idle.
        /// </summary>
        [Import]
        private IShellService shellService;

        /// <summary>
        /// Holds one adapter per created menu item, so idle updates can tell that item's key
        /// bindings to re-query CanExecute.
        /// </summary>
        readonly Dictionary<MenuItem, MenuItemCommandAdapter> commandAdapters = new Dictionary<MenuItem, MenuItemCommandAdapter>();

        /// <summary>
        /// Maps each standard part ID to its top-level menu item. Lookups with an unknown ID throw
        /// KeyNotFoundException.
        /// </summary>
        readonly Dictionary<string, MenuItem> menuParts = new Dictionary<string, MenuItem>(StringComparer.Ordinal);

        /// <summary>
        /// Records, per part ID, the groups already inserted and the first visual item of each,
        /// which AddMenuItemGroup uses to place later groups.
        /// </summary>
        readonly Dictionary<String, List<MenuGroupEntry>> partGroups =
            new Dictionary<string, List<MenuGroupEntry>>();
        /// <summary>
        /// Lists every menu item built by CreateMenuItem together with its command; UpdateMenuItems
        /// walks this list.
        /// </summary>
        readonly Dictionary<MenuItem, MenuItemCommand> menuCommands = new Dictionary<MenuItem, MenuItemCommand>();

        public MainMenuController()
        {
        }

        public void Initialize(ShellWindow window)
        {
            shellWindow = window;
            // Clears the menu so that only items this controller creates are present. Its Items
            // indexes are relied on by AddMenuItemGroup.
            this.shellWindow.mainMenu.Items.Clear();

            this.CreateStandardMenus();

            this.shellService.Idle += this.OnIdle;
        }

        #region Dispose

        public void Dispose()
        {
            this.shellService.Idle -= this.OnIdle;
        }

        #endregion

        #region internal helpers

        private void OnIdle(object sender, EventArgs e)
        {
            this.UpdateMenuItems();
        }

        /// <summary>
        /// Re-evaluates each command's enabled delegate and pushes IsEnabled and IsChecked onto its
        /// menu item.
        /// </summary>
        private void UpdateMenuItems()
        {
            foreach (var pair in this.menuCommands)
            {
                var menuItem = pair.Key;
                var command = pair.Value;

                if (command.SupportsIsEnabledDelegate)
                {
                    command.IsEnabled = command.IsEnabledDelegate(command);
                }

                if (menuItem.IsEnabled != command.IsEnabled)
                {
                    menuItem.IsEnabled = command.IsEnabled;

                    // Only commands with a key gesture have KeyBindings, so only their adapters
                    // need to announce that CanExecute changed.
                    if (command.KeyGesture != null)
                    {
                        var adapter = this.commandAdapters[menuItem];
                        adapter.RaiseCanExecuteChanged();
                    }
                }

                // Checkable items are re-synced on every pass, not only on change, so toggles made
                // through keyboard shortcuts show up in the menu.
                if (menuItem.IsCheckable)
                {
                    menuItem.IsChecked = command.IsChecked;
                }
            }
        }

        private void CreateStandardMenus()
        {
            var menu = this.shellWindow.mainMenu;
            
            var item = new MenuItem
            {
                Header = ResourceStrings.GetString(1711093877),
            };
            this.menuParts.Add(StandardMainMenuPartIDs.File, item);
            menu.Items.Add(item);
           
            
            item = new MenuItem
            {
                Header = ResourceStrings.GetString(1711093761),
            };
            this.menuParts.Add(StandardMainMenuPartIDs.Edit, item);
            menu.Items.Add(item);
            
            
            item = new MenuItem
            {
                Header = ResourceStrings.GetString(1711093789),
            };
            this.menuParts.Add(StandardMainMenuPartIDs.View, item);
            menu.Items.Add(item);
           
            
            item = new MenuItem
            {
                Header = ResourceStrings.GetString(1711093801),
            };
            this.menuParts.Add(StandardMainMenuPartIDs.Help, item);
            menu.Items.Add(item);
            
            
            // Gives each standard part an empty group list. Any part ID added to menuParts later
            // would have none.
            foreach (var pair in this.menuParts)
            {
                this.partGroups.Add(pair.Key, new List<MenuGroupEntry>());
            }
        }

        private KeyGesture CreateKeyGesture(KeyGestureInfo info)
        {
            // Enum.Parse throws for a key name that is not a WPF Key member. Modifiers may be
            // comma-separated flag names such as "Control, Shift".
            var key = (Key)Enum.Parse(typeof(Key), info.Key);

            KeyGesture gesture;
            if (info.Modifiers != null)
            {
                var modifiers = (ModifierKeys)Enum.Parse(typeof(ModifierKeys), info.Modifiers);
                gesture = new KeyGesture(key, modifiers);
            }
            else
            {
                gesture = new KeyGesture(key);
            }

            return gesture;
        }

        private MenuItem CreateMenuItem(MenuItemCommand command)
        {
            var menuItem = new MenuItem
                         {
                             Header = command.Text,
                             Icon = command.Image,
                             Tag = command,
                             IsCheckable = command.IsCheckable,
                         };

            var adapter = new MenuItemCommandAdapter(command);
            commandAdapters.Add(menuItem, adapter);
            menuItem.Click += this.OnMenuItemClick;

            if (command.KeyGesture != null)
            {
                var gesture = this.CreateKeyGesture(command.KeyGesture);

                shellWindow.InputBindings.Add(new KeyBinding(adapter, gesture));
                // Shows the shortcut text next to the header, using the current culture's display
                // string with one resource-provided substring replaced by another.
                menuItem.InputGestureText =
                    gesture.GetDisplayStringForCulture(System.Threading.Thread.CurrentThread.CurrentCulture).Replace(ResourceStrings.GetString(1711093862), ResourceStrings.GetString(1711088084));

                // Alternative gestures are bound to the same adapter but are not shown in
                // InputGestureText.
                if (command.AlternativeKeyGestures != null)
                {
                    foreach (var alternative in command.AlternativeKeyGestures)
                    {
                        var alternativeGesture = this.CreateKeyGesture(alternative);

                        shellWindow.InputBindings.Add(new KeyBinding(adapter, alternativeGesture));
                    }
                }
            }

            this.menuCommands.Add(menuItem, command);

            if (command.ChildItems != null && command.ChildItems != null)
            {
                this.AddChildItems(menuItem, command.ChildItems);
            }

            return menuItem;
        }

        /// <summary>
        /// Sorts the groups by descending Priority (for example 1, 5, 3 becomes 5, 3, 1) and skips
        /// invisible commands. A separator follows every group that added at least one item, except
        /// the last group.
        /// </summary>
        private void AddChildItems(ItemsControl parent, MenuItemGroup[] groups)
        {
            var groupList = new List<MenuItemGroup>(groups);
            groupList.Sort((p, c) => c.Priority.CompareTo(p.Priority));

            for (var index = 0; index < groupList.Count; index++)
            {
                var visibleCount = 0;

                foreach (var command in groupList[index].ItemCommands)
                {
                    if (!command.IsVisible)
                    {
                        continue;
                    }

                    if (command.SupportsIsEnabledDelegate)
                    {
                        command.IsEnabled = command.IsEnabledDelegate(command);
                    }

                    visibleCount++;

                    var menuItem = this.CreateMenuItem(command);
                    parent.Items.Add(menuItem);
                }

                if (visibleCount > 0 && index < groupList.Count - 1)
                {
                    var separator = new Separator();
                    parent.Items.Add(separator);
                }
            }
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops Click from bubbling to parent menu items, which also
            // have this handler and would otherwise run their own commands.
            e.Handled = true;
            var command = (MenuItemCommand)((MenuItem)sender).Tag;

            // Checkable commands only flip IsChecked and are never executed.
            if (command.IsCheckable)
            {
                command.IsChecked = !command.IsChecked;
                return;
            }

            var args = new MenuItemCommandExecutedEventArgs
                          {
                              DataContext = command.DataContext,
                              Origin = JalvaDor.Contracts.Shell.Commands.CommandExecutionOrigin.MenuOrToolBar,
                          };

            command.Execute(args);
        }

        /// <summary>
        /// Tagging the top-level item with its group lets the Root branch of AddMenuItemGroup read
        /// the priorities of existing groups.
        /// </summary>
        private MenuItem CreateGroupMenuItem(MenuItemGroup group)
        {
            var groupItem = new MenuItem
                         {
                             Header = group.Name,
                             Tag = group,
                         };

            foreach (var command in group.ItemCommands)
            {
                var menuItem = this.CreateMenuItem(command);
                groupItem.Items.Add(menuItem);
            }

            return groupItem;
        }

        #endregion

        public void AddMenuItemGroup(string partId, MenuItemGroup group)
        {
            // A group with no commands is rejected with ArgumentException.
            if (group.ItemCommands.Length == 0)
            {
                throw new ArgumentException();
            }

            var menu = this.shellWindow.mainMenu;
            // Root groups become top-level menus between View and Help, kept in ascending Priority
            // order with ties placed after existing equal priorities. For example, with View at 2,
            // Help at 5 and groups of priority 10 and 30 at 3 and 4, a new group of priority 20
            // stops at index 4.
            if (partId.Equals(StandardMainMenuPartIDs.Root, StringComparison.Ordinal))
            {
                var viewIndex = menu.Items.IndexOf(this.menuParts[StandardMainMenuPartIDs.View]);
                var helpIndex = menu.Items.IndexOf(this.menuParts[StandardMainMenuPartIDs.Help]);

                int index;
                for (index = viewIndex + 1; index < helpIndex; index++)
                {
                    // Every item between View and Help must carry a MenuItemGroup Tag, or this
                    // cast throws.
                    var existing = (MenuItemGroup)((MenuItem)menu.Items[index]).Tag;
                    if (existing.Priority <= group.Priority)
                    {
                        continue;
                    }

                    break;
                }

                var groupItem = this.CreateGroupMenuItem(group);
                menu.Items.Insert(index, groupItem);

                return;
            }

            var partItem = this.menuParts[partId];
            var entries = this.partGroups[partId];
            // A group with a null Name never matches an earlier entry.
            var existingEntry = entries.Find(entry => group.Name != null && group.Name.Equals(entry.Group.Name, StringComparison.Ordinal));

            int insertIndex;
            // A new name goes first if the part has no groups yet, otherwise after the part's last
            // item.
            if (existingEntry == null)
            {
                if (entries.Count == 0)
                {
                    insertIndex = 0;
                }
                else
                {
                    insertIndex = partItem.Items.Count;
                }
            }
            else
            {
                // For a known name, the index is one before that entry's first item, clamped to 0.
                // For example, a first item at 3 gives 2; an item not found gives -1 - 1 = -2,
                // which becomes 0.
                insertIndex = partItem.Items.IndexOf(existingEntry.FirstItem) - 1;
                if (insertIndex < 0)
                {
                    insertIndex = 0;
                }
            }

            object firstItem = null;
            var appendSeparator = false;
            // A group inserted after existing items gets a leading separator, which becomes its
            // FirstItem. A group inserted at index 0 into a non-empty part gets a trailing
            // separator instead.
            if (insertIndex > 0)
            {
                firstItem = new Separator();
                partItem.Items.Insert(insertIndex++, firstItem);
            }
            else if (partItem.Items.Count > 0)
            {
                appendSeparator = true;
            }

            foreach (var command in group.ItemCommands)
            {
                var menuItem = this.CreateMenuItem(command);
                if (firstItem == null)
                {
                    firstItem = menuItem;
                }

                partItem.Items.Insert(insertIndex++, menuItem);
            }

            if (appendSeparator)
            {
                partItem.Items.Insert(insertIndex, new Separator());
            }

            entries.Add(new MenuGroupEntry { FirstItem = firstItem, Group = group });
            // Keeps the entries in descending Priority order; only FirstItem lookups by name rely
            // on this list.
            entries.Sort((p, c) => c.Group.Priority.CompareTo(p.Group.Priority));
        }

        private sealed class MenuGroupEntry
        {
            public MenuItemGroup Group { get; set; }

            /// <summary>
            /// Typed as object because the first item may be a Separator or a MenuItem.
            /// </summary>
            public object FirstItem { get; set; }
        }

        private sealed partial class MenuItemCommandAdapter : ICommand
        {
            private MenuItemCommand command;

            public MenuItemCommandAdapter(MenuItemCommand command)
            {
                this.command = command;
            }

            /// <summary>
            /// Reads the IsEnabled value that UpdateMenuItems refreshes on idle, so a KeyBinding
            /// follows the menu item's enabled state.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return this.command.IsEnabled;
            }

            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// Mirrors OnMenuItemClick, but marks the execution origin as a keyboard shortcut.
            /// </summary>
            public void Execute(object parameter)
            {
                if (this.command.IsCheckable)
                {
                    this.command.IsChecked = !this.command.IsChecked;
                    return;
                }

                this.command.Execute(new MenuItemCommandExecutedEventArgs
                                         {
                                             DataContext = this.command.DataContext,
                                             Origin = JalvaDor.Contracts.Shell.Commands.CommandExecutionOrigin.KeyboardShortcut,
                                         });
            }
        }
    }
}
