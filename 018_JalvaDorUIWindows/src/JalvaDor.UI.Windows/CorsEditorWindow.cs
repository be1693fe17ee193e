/*
 * Edits a list of CORS origin entries in a DataGrid, working on an ObservableCollection copy of
 * the configuration's Entries list so that the configuration changes only when OK is accepted.
 * Adding or removing rows and toggling method check boxes set isModified. When that flag is set,
 * OK validates each entry, writes the edited entries into the configuration, and asks the grouping
 * service for grouped entries; the configuration is restored from a backup if the result is
 * rejected. A global mouse listener and several window overrides close the one tracked open popup
 * on outside clicks, moves, resizes and deactivation, while keyboard handling cycles focus,
 * deletes rows and starts edits. A small multi-value converter formats values through a property
 * item's converter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.UI.Windows.Utilities.Input;

using JalvaDor.Windows.Contracts.UI.Menu;
using JalvaDor.Windows.Contracts.UI.MessageBox;

using MessageBox = System.Windows.MessageBox;
using KeyBinding = System.Windows.Input.KeyBinding;

#pragma warning disable 169

namespace Dialogs
{
    /// <summary>Dialog for managing CORS entries.</summary>
	internal sealed partial class CorsEditorWindow : Window
	{
		/// <summary>
		/// The configuration whose Entries list is copied on load and overwritten only by an
		/// accepted OK; when it is null, no working copy is created.
		/// </summary>
		private JalvaDor.Contracts.Files.Cors.CorsConfiguration corsConfiguration;

		/// <summary>
		/// Upper bound on the number of grouped entries checked at OK; null means no limit.
		/// </summary>
		private System.Nullable<int> maxEntries;

		/// <summary>
		/// Working copy bound to the grid, built in LoadEntries, so adds and removes here do not
		/// reach corsConfiguration.Entries until OK succeeds.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<JalvaDor.Contracts.Files.Cors.CorsEntry> originEntries;

		/// <summary>
		/// MEF import, filled in by composition rather than by the constructor, so it is available
		/// only once the window has been composed.
		/// </summary>
		[System.ComponentModel.Composition.Import]
		private JalvaDor.Windows.Contracts.UI.MessageBox.IMessageBoxService messageBoxService;

		/// <summary>
		/// Lazy, so the grouping service is created only when OK first needs it.
		/// </summary>
		[System.ComponentModel.Composition.Import]
		private System.Lazy<JalvaDor.Contracts.Files.Cors.ICorsGroupingService> corsGroupingService;

		[System.ComponentModel.Composition.Import]
		private JalvaDor.Windows.Contracts.UI.Menu.IContextMenuService contextMenuService;

		/// <summary>
		/// Set when a click outside the popup lands on OK or Cancel, so OnPopupClosed does not pull
		/// focus back to the grid and take it from the button; cleared by a dispatcher callback at
		/// input priority.
		/// </summary>
		private bool suppressPopupFocus;

		/// <summary>
		/// A single menu item reused for every row menu; its Executed handler is attached once in
		/// the constructor and receives the row's entry through DataContext.
		/// </summary>
		private JalvaDor.Contracts.Shell.Menu.MenuItemCommand deleteMenuItem = new JalvaDor.Contracts.Shell.Menu.MenuItemCommand() {Text = ResourceStrings.GetString(1711084253), IsEnabled = true};

		/// <summary>
		/// Row that was given highlight brushes while its context menu is open; OnContextMenuClosed
		/// removes them and clears this field.
		/// </summary>
		private System.Windows.Controls.DataGridRow contextMenuRow;

		private string originalOriginValue;

		private bool isEditing;

		private bool isClosing;

		private bool isModified;

		/// <summary>
		/// One-shot callback taken by whichever of OnGridSelectionChanged or
		/// OnGridCurrentCellChanged runs first; it is nulled before being dispatched, so it runs at
		/// most once.
		/// </summary>
		private System.Action suppressCallback;

		/// <summary>
		/// Current item captured when the callback is taken in OnGridCurrentCellChanged;
		/// RestoreSuppressedSelection reselects it.
		/// </summary>
		private object suppressedSelectedItem;

		private bool isCanceling;

		/// <summary>
		/// The popup currently open, set by OnPopupOpened and cleared by OnPopupClosed; null when
		/// no popup is open.
		/// </summary>
		private System.Windows.Controls.Primitives.Popup openPopup;

		/// <summary>
		/// originEntries is created only when corsConfiguration is non-null, and the
		/// CollectionChanged subscription below dereferences it.
		/// </summary>
		public CorsEditorWindow(JalvaDor.Contracts.Files.Cors.CorsConfiguration corsConfiguration, string serviceName, System.Nullable<int> maxEntries = default)
		{
			this.corsConfiguration = corsConfiguration;
			this.maxEntries = maxEntries;
			// The window title is a resource format string filled with the service name.
			Title = string.Format(ResourceStrings.GetString(1711084267), (object) serviceName);
			this.LoadEntries();
			InitializeComponent();
			deleteMenuItem.Executed += new System.EventHandler<JalvaDor.Contracts.Shell.Menu.MenuItemCommandExecutedEventArgs>(this.OnDeleteMenuItemExecuted);
			// From here on, every add or remove in the working copy sets isModified, which decides
			// whether OK validates and commits or simply closes.
			originEntries.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.OnOriginEntriesCollectionChanged);
			this.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);
			this.Unloaded += new System.Windows.RoutedEventHandler(OnUnloaded);
		}

		/// <summary>
		/// The global mouse hook is attached only while the window is loaded; OnUnloaded detaches
		/// it with an equal delegate for the same method and target.
		/// </summary>
		private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
		{
			JalvaDor.UI.Windows.Utilities.Input.InputListeningService.MouseDown += new System.EventHandler<JalvaDor.UI.Windows.Utilities.Input.InputListenerMouseEventArgs>(this.OnInputListeningMouseDown);
		}

		private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			JalvaDor.UI.Windows.Utilities.Input.InputListeningService.MouseDown -= new System.EventHandler<JalvaDor.UI.Windows.Utilities.Input.InputListenerMouseEventArgs>(this.OnInputListeningMouseDown);
		}

		/// <summary>Gets the collection of origins.</summary>
		/// <value>The collection of origins.</value>
		public System.Collections.Generic.IEnumerable<JalvaDor.Contracts.Files.Cors.CorsEntry> OriginEntries
		{
			get
			{
				return originEntries;
			}
		}

		/// <summary>
		/// Replaces a null Entries list on the configuration itself with an empty list, so OK can
		/// later clear and refill it in place.
		/// </summary>
		private void LoadEntries()
		{
			if (corsConfiguration == null)
			{
				return;
			}

			if (corsConfiguration.Entries == null)
			{
				corsConfiguration.Entries = new System.Collections.Generic.List<JalvaDor.Contracts.Files.Cors.CorsEntry>();
			}

			originEntries = new System.Collections.ObjectModel.ObservableCollection<JalvaDor.Contracts.Files.Cors.CorsEntry>(corsConfiguration.Entries);
		}

		// Called when cancel was pressed
		private void OnCancelButtonClick(object sender, System.Windows.RoutedEventArgs e)
		{
			DialogResult = false;
		}

		/// <summary>
		/// Cancels any open cell edit before the button's click is processed, so the pending edit
		/// is discarded rather than committed.
		/// </summary>
		private void OnCancelButtonPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Suppress edit if it was being done
			if (JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetIsEditingCurrentCell(originGrid))
			{
				originGrid.CancelEdit();
			}
		}

		/// <summary>
		/// Receives mouse downs from the global listener and acts only while a popup is open. A
		/// press inside the popup child's bounds keeps it open. Any other press closes the popup; a
		/// press on OK or Cancel also suppresses the focus return so the button's click can
		/// complete, and any other press sets EatMouse on the event.
		/// </summary>
		private void OnInputListeningMouseDown(object sender, JalvaDor.UI.Windows.Utilities.Input.InputListenerMouseEventArgs e)
		{
			// The location is used as screen coordinates for PointFromScreen on the popup child
			// and on the buttons.
			var screenPoint = new System.Windows.Point(((System.Windows.Forms.MouseEventArgs) e).Location.X, (double) ((System.Windows.Forms.MouseEventArgs) e).Location.Y);

			if (openPopup != null && openPopup.IsOpen)
			{
				var popup = openPopup.Child;

				if (popup != null)
				{
					var point = popup.PointFromScreen(screenPoint);

					// Bounds include the edges. For example, with a 200x100 child, a point at (50,
					// 120) lies below the height, so the popup closes.
					if (point.X >= 0.0 && point.X <= popup.RenderSize.Width
						&& point.Y >= 0.0 && point.Y <= popup.RenderSize.Height)
					{
						// Mouse was pressed on popup, so leave it open
						return;
					}
				}

				// Ensure popup closed
				openPopup.IsOpen = false;

				// Suppress mouse movement if clicking on popup buttons so they don't remain checked
				if (IsElementUnderPoint(okButton, screenPoint) || IsElementUnderPoint(cancelButton, screenPoint))
				{
					suppressPopupFocus = true;

					// BeginInvoke called to allow Click event to propagate which seems to be
					// blocked when capturing mouse
					Dispatcher.BeginInvoke(
						new Action(ResetPopupFocusSuppression),
						System.Windows.Threading.DispatcherPriority.Input);
				}
				else
				{
					e.EatMouse = true;
				}
			}
		}

		/// <summary>
		/// Tests against a rectangle from (0,0) to the element's RenderSize in the element's own
		/// coordinates; Rect.Contains counts points on the edges as inside.
		/// </summary>
		private static bool IsElementUnderPoint(System.Windows.UIElement element, System.Windows.Point screenPoint)
		{
			var point = element.PointFromScreen(screenPoint);
			if (new System.Windows.Rect(new System.Windows.Point(), element.RenderSize).Contains(point))
			{
				return true;
			}

			return false;
		}

		// Called when OK was pressed
		private void OnOkButtonClick(object sender, System.Windows.RoutedEventArgs e)
		{
			// Without changes, OK behaves like Cancel and returns false.
			if (isModified)
			{
				//  An entry was added or removed
				// - Check if any origin is empty
				// - Check if any entry has no method selected

				System.Collections.Generic.IList<JalvaDor.Contracts.Files.Cors.CorsEntry> entries;

				// Each entry is checked for a selected method before its value; the first failing
				// entry is selected and focused, and the dialog stays open.
				foreach (var entry in originEntries)
				{
					if (entry.Methods == JalvaDor.Contracts.Files.Cors.CorsMethods.None)
					{
						messageBoxService.Show(ResourceStrings.GetString(1711084275), ResourceStrings.GetString(1711084360), JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIButton.OK, JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIImage.Error);
						originGrid.SelectedItem = entry;
						originGrid.Focus();
						return;
					}

					if (string.IsNullOrEmpty(entry.Value))
					{
						messageBoxService.Show(ResourceStrings.GetString(1711084370), ResourceStrings.GetString(1711084300), JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIButton.OK, JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIImage.Error);
						originGrid.SelectedItem = entry;
						originGrid.Focus();
						return;
					}
				}

				// Convert new entries and add to config entries if resulting set has:
				// - No "*" origin entries
				// - No more than max entry count (if specified)
				entries = corsConfiguration.Entries;
				// Backup taken so the configuration list can be put back exactly if the grouped
				// result is rejected.
				var backupEntries = new System.Collections.Generic.List<JalvaDor.Contracts.Files.Cors.CorsEntry>(entries);

				// The grouping service reads corsConfiguration, so its Entries must hold the
				// edited entries before the call below.
				entries.Clear();

				foreach (var entry in originEntries)
				{
					entries.Add(entry);
				}

				// The grouped result is enumerated by the loop below and again by Count() for the
				// max check.
				var convolutedEntries = corsGroupingService.Value.GetConvolutedEntries(corsConfiguration);
				var invalidConfiguration = false;

				foreach (var convolutedEntry in convolutedEntries)
				{
					// A group is invalid when it does not hold exactly one origin and one of its
					// origins is "*". For example, origins {"*", "x"} are rejected, while {"*"}
					// alone passes.
					if (convolutedEntry.Origins.Count != 1 && convolutedEntry.Origins.Any(value => value == @"*"))
					{
						invalidConfiguration = true;
						break;
					}
				}

				var rejected = true;

				if (invalidConfiguration)
				{
					messageBoxService.Show(System.String.Format(ResourceStrings.GetString(1711084311)), ResourceStrings.GetString(1711084516), JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIButton.OK, JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIImage.Error);
				}
				else if (maxEntries.HasValue && convolutedEntries.Count() > maxEntries.Value)
				{
					// Compares the number of groups, not raw entries, against the limit; for
					// example, with maxEntries 3 and 4 groups, the message shows 3 and the dialog
					// stays open.
					messageBoxService.Show(System.String.Format(ResourceStrings.GetString(1711084418), (object) maxEntries.Value), ResourceStrings.GetString(1711083597), JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIButton.OK, JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIImage.Error);
				}
				else
				{
					rejected = false;
				}

				// Rejection refills the configuration's own list from the backup and keeps the
				// dialog open for further editing.
				if (rejected)
				{
					// Restore config and get out of here
					entries.Clear();

					foreach (var entry in backupEntries)
					{
						entries.Add(entry);
					}

					return;
				}

				// Accepted, close
				DialogResult = true;
			}
			else
			{
				DialogResult = false;
			}
		}

		// Close command, only honoured when nothing was changed
		private void OnCloseCommandExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			// The close command is ignored while edits are pending, so they cannot be dropped
			// through that route.
			if (!isModified)
			{
				DialogResult = false;
			}
		}

		// Global key pressed
		protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
		{
			// Runs at window level before child controls see the key; a key is swallowed only when
			// its branch returns with Handled set.
			switch (e.Key)
			{
			// Cycle through buttons and top list when pressing Tab (with or without Shift)
			case System.Windows.Input.Key.Tab:
				// Shift held means backward; when focus is outside the grid and the buttons,
				// MoveFocus returns false and Tab keeps its default behaviour.
				if (MoveFocus(!((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)))
				{
					e.Handled = true;
					return;
				}
				break;

			// Delete entry in top list when pressing Del key
			case System.Windows.Input.Key.Delete:
				// Del is consumed only when no edit is flagged and a row was actually removed;
				// otherwise it passes on to the focused control.
				if (isEditing || !DeleteSelectedEntry())
				{
				}
				else
				{
					e.Handled = true;
					return;
				}
				break;

			// Begin edit when on top list
			case System.Windows.Input.Key.Return:
				// Enter starts an edit on the focused grid; otherwise, when a popup is open, it
				// only closes that popup; in any other case it falls through to base handling.
				if (originGrid.IsKeyboardFocusWithin && !JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetIsEditingCurrentCell(originGrid))
				{
					originGrid.BeginEdit();
					e.Handled = true;
					return;
				}
				// Suppress close if the popup is open
				if (openPopup != null && openPopup.IsOpen)
				{
					openPopup.IsOpen = false;
					e.Handled = true;
					return;
				}
				break;

			// Leave editing of the value column with up/down while its popup is closed
			case System.Windows.Input.Key.Up:
			case System.Windows.Input.Key.Down:
				// While editing the value column with no open popup, Up and Down cancel the edit,
				// put focus back on the cell and consume the key.
				if (JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetIsEditingCurrentCell(originGrid)
					&& originGrid.CurrentColumn == valueColumn
					&& (openPopup == null || !openPopup.IsOpen))
				{
					originGrid.CancelEdit();

					var cell = JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetCurrentCell(originGrid);

					if (cell != null)
					{
						cell.Focus();
					}

					e.Handled = true;
				}
				break;
			}

			base.OnPreviewKeyDown(e);
		}

		/// <summary>
		/// Forward order is OK, then Cancel, then the grid, then back to OK; backward order is the
		/// reverse. Returns true only when focus was on one of these three.
		/// </summary>
		private bool MoveFocus(bool forward)
		{
			if (okButton.IsFocused)
			{
				if (forward)
				{
					cancelButton.Focus();
				}
				else
				{
					FocusGrid();
				}
				return true;
			}

			if (cancelButton.IsFocused)
			{
				if (forward)
				{
					FocusGrid();
				}
				else
				{
					okButton.Focus();
				}
				return true;
			}

			if (originGrid.IsKeyboardFocusWithin)
			{
				if (forward)
				{
					okButton.Focus();
				}
				else
				{
					cancelButton.Focus();
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Focuses the origin column cell of the selected row; with no selection, only the grid
		/// itself gets focus.
		/// </summary>
		private void FocusGrid()
		{
			originGrid.Focus();

			var selectedIndex = originGrid.Items.IndexOf(originGrid.SelectedItem);
			if (selectedIndex >= 0)
			{
				JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetCell(originGrid, selectedIndex, originColumn.DisplayIndex)?.Focus();
			}
		}

		/// <summary>
		/// Trims the input and rejects it if empty. A value made only of asterisks and spaces is
		/// replaced by a fixed resource value. Otherwise a prefix is added unless the value starts
		/// with one of two resource prefixes, the value must parse as an absolute URI with no path
		/// other than one resource value, and a matching trailing character is dropped. The result
		/// then goes through a duplicate check. On failure, origin keeps its trimmed and possibly
		/// prefixed form.
		/// </summary>
		private bool ValidateOrigin(ref string origin, string previousOrigin)
		{
			string normalizedOrigin = null;

			// Pre-inspect value for empty strings or white spaces
			origin = origin.Trim();
			if (string.IsNullOrEmpty(origin))
			{
				messageBoxService.Show(ResourceStrings.GetString(1711083607), ResourceStrings.GetString(1711082723), JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIButton.OK, JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIImage.Error);
				return false;
			}

			// For example, "* *" becomes three spaces after the replace and is empty after
			// trimming.
			if (origin.Replace('*', ' ').Trim().Length == 0)
			{
				normalizedOrigin = ResourceStrings.GetString(1711082396);
			}
			else
			{
				// Add scheme prefix or not
				if (!origin.StartsWith(ResourceStrings.GetString(1711083534)) && !origin.StartsWith(ResourceStrings.GetString(1711083548)))
				{
					origin = ResourceStrings.GetString(1711083534) + origin;
				}

				Uri uri;

				// Inspect
				if (!Uri.TryCreate(origin.Replace('*', 'a'), UriKind.Absolute, out uri)
					|| (!string.IsNullOrEmpty(uri.AbsolutePath) && uri.AbsolutePath != ResourceStrings.GetString(1711083565)))
				{
					messageBoxService.Show(ResourceStrings.GetString(1711083557), ResourceStrings.GetString(1711082723), JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIButton.OK, JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIImage.Error);
					return false;
				}

				// Remove final slash that is inappropriate in CORS policy
				if (origin.EndsWith(ResourceStrings.GetString(1711083565)))
				{
					// Drops exactly one final character, the one just matched by EndsWith.
					normalizedOrigin = origin.Substring(0, origin.Length - 1);
				}
				else
				{
					normalizedOrigin = origin;
				}
			}

			// A value equal to previousOrigin skips the duplicate check; otherwise any existing
			// entry that matches while ignoring case is reported as a duplicate.
			if (normalizedOrigin != previousOrigin && originEntries.Any((entry) => string.Equals(entry.Value, normalizedOrigin, System.StringComparison.OrdinalIgnoreCase)))
			{
				messageBoxService.Show(ResourceStrings.GetString(1711083736), ResourceStrings.GetString(1711082723), JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIButton.OK, JalvaDor.Windows.Contracts.UI.MessageBox.MessageBoxUIImage.Error);
				return false;
			}

			origin = normalizedOrigin;
			return true;
		}

		/// <summary>
		/// When a callback is pending, it is taken and dispatched, and the event is marked handled.
		/// </summary>
		private void OnGridSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (suppressCallback != null)
			{
				var callback = suppressCallback;
				suppressCallback = null;

				Dispatcher.BeginInvoke(callback);

				// Don't update selection, it was suppressed
				e.Handled = true;
				return;
			}
		}

		/// <summary>
		/// The placeholder row is recognised by its item's string form, compared ordinally with a
		/// resource string; item must not be null.
		/// </summary>
		private bool IsNewItemPlaceholder(object item)
		{
			return ResourceStrings.GetString(1711083651).Equals(item.ToString(), System.StringComparison.Ordinal);
		}

		// Right button down
		private void OnGridPreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Find parent row
			var row = GetRowFromPoint(e.GetPosition(originGrid));
			// Selecting the row under the pointer on right-down lets the right-up handler open the
			// menu for that row's entry.
			if (row == null)
			{
				return;
			}

			// Selected item containing the row
			var index = originGrid.ItemContainerGenerator.IndexFromContainer(row);
			if (index < 0)
			{
				return;
			}

			originGrid.SelectedIndex = index;
		}

		// Left button down
		private void OnGridPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A press outside any cell commits an open edit unless the press is inside the open
			// popup; a press on a cell may start an edit after the grid has processed the click.
			var row = GetRowFromPoint(e.GetPosition(originGrid));
			if (row == null)
			{
				// Commit edits of invalid row
				if (openPopup != null && openPopup.Child.IsAncestorOf(e.OriginalSource as System.Windows.DependencyObject))
				{
					// Allow to click on popup without closing the edit
					return;
				}

				if (JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetIsEditingCurrentCell(originGrid))
				{
					originGrid.CommitEdit();
					e.Handled = true;
				}

				return;
			}

			// Begin edit is deferred through the dispatcher so the grid finishes its own click
			// handling first; on an already selected row, a click on a cell edits that cell.
			if (IsNewItemPlaceholder(row.Item) && !JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetIsEditingCurrentCell(originGrid))
			{
				originGrid.CurrentItem = row.Item;
				Dispatcher.BeginInvoke(new Action(BeginEditNewItem));
			}
			else if (row.IsSelected && !JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetIsEditingCurrentCell(originGrid))
			{
				var cell = JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetCellFromPoint(originGrid, e.GetPosition(originGrid));

				if (cell != null)
				{
					originGrid.CurrentItem = row.Item;
					originGrid.CurrentColumn = cell.Column;
					Dispatcher.BeginInvoke(new Action(BeginEditCell));
				}
			}
		}

		// Right button up
		private void OnGridPreviewMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Find parent row
			var row = GetRowFromPoint(e.GetPosition(originGrid));
			if (row == null)
			{
				return;
			}

			// Selected item containing the row
			if (originGrid.ItemContainerGenerator.IndexFromContainer(row) < 0)
			{
				return;
			}

			ShowRowContextMenu();
		}

		/// <summary>
		/// Works through the cell under the point, so points outside every cell return null even
		/// when they fall inside a row.
		/// </summary>
		private System.Windows.Controls.DataGridRow GetRowFromPoint(System.Windows.Point point)
		{
			var cell = JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetCellFromPoint(originGrid, point);

			if (cell == null)
			{
				return null;
			}

			return JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetRow(cell);
		}

		/// <summary>
		/// Opens the shared delete menu with the selected entry as its data context. While the menu
		/// holds focus, the row keeps the active highlight because the highlight brushes are copied
		/// into the row's inactive-selection keys; keys the row already defines are left alone.
		/// </summary>
		private void ShowRowContextMenu()
		{
			var entry = originGrid.SelectedItem as JalvaDor.Contracts.Files.Cors.CorsEntry;
			if (entry == null)
			{
				return;
			}

			object knownResource;
			object knownResource2;
			var menu = contextMenuService.MakeContextMenu(
				new JalvaDor.Contracts.Shell.Menu.MenuItemGroup[]
				{
					new JalvaDor.Contracts.Shell.Menu.MenuItemGroup
					{
						ItemCommands = new JalvaDor.Contracts.Shell.Menu.MenuItemCommand[]
						{
							deleteMenuItem
						}
					}
				},
				entry);

			menu.PlacementTarget = this;
			menu.Closed += new System.Windows.RoutedEventHandler(OnContextMenuClosed);
			menu.IsOpen = true;

			contextMenuRow = JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetRow(originGrid, originGrid.SelectedItem);
			if (contextMenuRow != null)
			{
				knownResource = originGrid.TryFindResource(System.Windows.SystemColors.HighlightBrushKey);
				knownResource2 = originGrid.TryFindResource(System.Windows.SystemColors.HighlightTextBrushKey);

				if (knownResource != null && knownResource2 != null)
				{

					if (!contextMenuRow.Resources.Contains(System.Windows.SystemColors.InactiveSelectionHighlightBrushKey))
					{
						contextMenuRow.Resources.Add(System.Windows.SystemColors.InactiveSelectionHighlightBrushKey, knownResource);
					}

					if (!contextMenuRow.Resources.Contains(System.Windows.SystemColors.InactiveSelectionHighlightTextBrushKey))
					{
						contextMenuRow.Resources.Add(System.Windows.SystemColors.InactiveSelectionHighlightTextBrushKey, knownResource2);
					}
				}
			}
		}

		/// <summary>
		/// Detaches itself from the menu and removes both brush keys from the row.
		/// </summary>
		private void OnContextMenuClosed(object sender, System.Windows.RoutedEventArgs e)
		{
			((System.Windows.Controls.ContextMenu) sender).Closed -= new System.Windows.RoutedEventHandler(OnContextMenuClosed);
			if (contextMenuRow != null)
			{
				contextMenuRow.Resources.Remove(System.Windows.SystemColors.InactiveSelectionHighlightBrushKey);
				contextMenuRow.Resources.Remove(System.Windows.SystemColors.InactiveSelectionHighlightTextBrushKey);
				contextMenuRow = null;
			}
		}

		/// <summary>
		/// Only deletes when the grid has keyboard focus and a CorsEntry is selected.
		/// </summary>
		private bool DeleteSelectedEntry()
		{
			if (!originGrid.IsKeyboardFocusWithin)
			{
				return false;
			}

			var entry = originGrid.SelectedItem as JalvaDor.Contracts.Files.Cors.CorsEntry;
			if (entry == null)
			{
				return false;
			}

			return DeleteEntry(entry);
		}

		// Context menu item command for delete
		private void OnDeleteMenuItemExecuted(object sender, JalvaDor.Contracts.Shell.Menu.MenuItemCommandExecutedEventArgs e)
		{
			var entry = (JalvaDor.Contracts.Files.Cors.CorsEntry) e.DataContext;
			DeleteEntry(entry);
		}

		/// <summary>
		/// Selection moves to the next row, otherwise the previous row, otherwise it is left as is.
		/// With 3 entries, deleting index 2 gives 3 &gt; 3 as false, so index 1 is selected;
		/// deleting the only entry gives -1 and no change. Focus is restored after dispatch, once
		/// the rows reflect the removal.
		/// </summary>
		private bool DeleteEntry(JalvaDor.Contracts.Files.Cors.CorsEntry entry)
		{
			// Change selection to the next, otherwise the previous, otherwise none
			var index = originEntries.IndexOf(entry);
			if (originEntries.Count > index + 1)
			{
				index++;
			}
			else
			{
				index--;
			}

			if (index >= 0)
			{
				originGrid.SelectedIndex = index;
			}

			// Remove entry
			var result = originEntries.Remove(entry);

			Dispatcher.BeginInvoke(new Action(FocusSelectedRow));
			return result;
		}

		/// <summary>
		/// Deferred so the grid's selection update runs after the focus change completes.
		/// </summary>
		private void OnOriginTextBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			Dispatcher.BeginInvoke(
				new Action<object>(JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.FocusSelectedItem),
				sender);
		}

		private void OnOriginEntriesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			isModified = true;
		}

		/// <summary>
		/// Finds the first visual child of type T in the cell at the row item's index and the given
		/// column.
		/// </summary>
		private T GetCellChild<T>(System.Windows.Controls.DataGridRow row, int columnIndex) where T : class
		{
			var item = row.DataContext as JalvaDor.Contracts.Files.Cors.CorsEntry;
			var index = originGrid.Items.IndexOf(item);

			return JalvaDor.UI.Windows.Presentation.Utilities.VisualTreeUtilities.GetVisualChild<T>(
				JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetCell(originGrid, index, columnIndex));
		}

		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			isClosing = true;
		}

		/// <summary>
		/// New rows start with the Get method so they pass the method check at OK; the origin cell
		/// is focused and put into edit mode at once.
		/// </summary>
		private void OnGridInitializingNewItem(object sender, System.Windows.Controls.InitializingNewItemEventArgs e)
		{
			var item = (JalvaDor.Contracts.Files.Cors.CorsEntry) e.NewItem;
			item.Methods = JalvaDor.Contracts.Files.Cors.CorsMethods.Get;

			var index = originEntries.IndexOf(item);

			JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetCell(originGrid, index, originColumn.DisplayIndex).Focus();

			originGrid.CurrentColumn = originColumn;
			originGrid.BeginEdit();
		}

		/// <summary>
		/// Besides dispatching the pending callback, this records the current item for
		/// RestoreSuppressedSelection.
		/// </summary>
		private void OnGridCurrentCellChanged(object sender, System.EventArgs e)
		{
			if (suppressCallback != null)
			{
				var callback = suppressCallback;
				suppressCallback = null;
				suppressedSelectedItem = originGrid.CurrentItem;

				Dispatcher.BeginInvoke(callback);
			}
		}

		private void OnMethodCheckBoxChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			isModified = true;
		}

		private void OnPopupOpened(object sender, System.EventArgs e)
		{
			// A sender that is not a Popup leaves openPopup null.
			openPopup = sender as System.Windows.Controls.Primitives.Popup;
		}

		/// <summary>
		/// Focus returns to the grid only when no OK or Cancel click is in progress.
		/// </summary>
		private void OnPopupClosed(object sender, System.EventArgs e)
		{
			openPopup = null;

			// If allowed to focus, then focus grid back (after popup closed)
			if (!suppressPopupFocus)
			{
				originGrid.Focus();
			}
		}

		/// <summary>
		/// A popup does not follow its owner window, so it is closed on deactivation, moves and
		/// resizes.
		/// </summary>
		protected override void OnDeactivated(System.EventArgs e)
		{
			if (openPopup != null)
			{
				openPopup.IsOpen = false;
			}

			base.OnDeactivated(e);
		}

		protected override void OnLocationChanged(System.EventArgs e)
		{
			if (openPopup != null)
			{
				openPopup.IsOpen = false;
			}

			base.OnLocationChanged(e);
		}

		private void OnWindowSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			if (openPopup != null)
			{
				openPopup.IsOpen = false;
			}
		}

		private void ResetPopupFocusSuppression()
		{
			suppressPopupFocus = false;
		}

		private void BeginEditNewItem()
		{
			originGrid.BeginEdit();
		}

		private void BeginEditCell()
		{
			originGrid.BeginEdit();
		}

		/// <summary>
		/// Focuses the first column's cell of the selected row; does nothing when there is no
		/// selection.
		/// </summary>
		private void FocusSelectedRow()
		{
			var selectedIndex = originGrid.SelectedIndex;

			if (selectedIndex < 0)
			{
				return;
			}

			var cell = JalvaDor.UI.Windows.Presentation.Utilities.DataGridUtilities.GetCell(originGrid, selectedIndex, 0);

			if (cell != null)
			{
				cell.Focus();
			}
		}

		private void CancelEdit()
		{
			originGrid.CancelEdit();
		}

		/// <summary>
		/// Cancels the edit, then reselects the captured item if it is still in the working copy.
		/// </summary>
		private void RestoreSuppressedSelection()
		{
			originGrid.CancelEdit();

			if (suppressedSelectedItem != null && suppressedSelectedItem is JalvaDor.Contracts.Files.Cors.CorsEntry)
			{
				var index = originEntries.IndexOf(suppressedSelectedItem as JalvaDor.Contracts.Files.Cors.CorsEntry);

				if (index != -1)
				{
					originGrid.SelectedIndex = index;
				}
			}
		}
	}

	/// <summary>Converts a value to the requested type through the value converter of its property item.</summary>
	internal sealed class PropertyItemValueConverter : System.Windows.Data.IMultiValueConverter
	{
		/// <summary>
		/// values[0] is the value and values[1] must be a PropertyItem. Without a value converter,
		/// only a string target is allowed and value.ToString() is returned, so values[0] must not
		/// be null; any other target type throws.
		/// </summary>
		public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var value = values[0];
			var item = (JalvaDor.Contracts.PropertyEditor.PropertyItem) values[1];

			if (item.ValueConverter == null)
			{
				if (targetType != typeof(string))
				{
					throw new System.Exception();
				}

				return value.ToString();
			}

			return item.ValueConverter.ConvertTo(value, targetType);
		}

		/// <summary>
		/// One-way only; converting back always throws.
		/// </summary>
		public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}
	}
}
