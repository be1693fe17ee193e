/*
 * Runs a modal WPF dialog that edits one table entity as a grid of rows, covering both its ID key
 * values and its ordinary typed properties. SetEditParameters must be called before any other use,
 * because it builds the rows and the providers are resolved from m_parameters.Project. Grid
 * handlers validate each cell edit, convert typed values and remove non-key rows. OnOk writes the
 * rows back into the entity and sets DialogResult. m_deferredAction carries a focus-restoring step
 * from a failed edit to the next selection or current-cell change. m_mouseOverCell links the
 * key-cell tooltip to the global mouse and key listeners that close it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.Provider;
using JalvaDor.Contracts.Tables.UI.Operations;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.UI.Windows.Tables.Operations;
using JalvaDor.UI.Windows.Utilities.Input;
using JalvaDor.Windows.Contracts.UI.Menu;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace Dialogs
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    internal sealed partial class EntityPropertyEditorWindow : Window
    {
        /// <summary>
        /// Holds the entity being edited and the dialog options. It stays null until
        /// SetEditParameters runs, and most handlers dereference it without a check.
        /// </summary>
        private CreateOrEditEntityUIParameters m_parameters;


        /// <summary>
        /// Lazy imports resolve the service only when Value is first read. The per-project provider
        /// obtained from it is cached in the field below.
        /// </summary>
        [Import]
        private Lazy<ITablesContextInfoProviderService> m_tablesContextInfoProviderService;
        private ITablesContextInfoProvider m_tablesContextInfoProvider;

        [Import]
        private Lazy<ITablesProviderService> m_tablesProviderService;
        private ITablesProvider m_tablesProvider;
        
        [Import]
        private IMessageBoxService m_messageBoxService;

        [Import]
        private IContextMenuService m_contextMenuService;

        /// <summary>
        /// Cached after the first successful lookup in the grid's visual tree.
        /// </summary>
        private ScrollViewer m_scrollViewer;
        /// <summary>
        /// The key-row cell whose tooltip is shown or about to be shown, or null when there is
        /// none. CloseToolTip is the only place that resets it.
        /// </summary>
        private DataGridCell m_mouseOverCell;
        /// <summary>
        /// A single command instance is reused on every context menu. OpenColumnContextMenu
        /// recomputes its IsEnabled each time the menu opens.
        /// </summary>
        private readonly MenuItemCommand m_columnDeleteCommand;
        /// <summary>
        /// The row whose inactive-selection brushes are overridden while the context menu is open.
        /// The menu's Closed handler clears it.
        /// </summary>
        private DataGridRow m_columnDeleteRow;
        /// <summary>
        /// Set when the window starts closing, so that a cell edit ending during close skips
        /// validation and message boxes.
        /// </summary>
        private bool m_closing;
        /// <summary>
        /// Once any row has been deleted, the close command no longer sets DialogResult to false.
        /// </summary>
        private bool m_rowsDeleted;
        /// <summary>
        /// A one-shot focus-restoring action queued by HandleError. The next SelectionChanged or
        /// CurrentCellChanged takes it, clears it and dispatches it.
        /// </summary>
        private Action m_deferredAction;
        /// <summary>
        /// The type combo box whose drop-down is currently open. Mouse handlers use it to recognise
        /// clicks inside its popup.
        /// </summary>
        private ComboBox m_columnTypeCombo;
        /// <summary>
        /// The live row collection the grid shows through ColumnEntries. UpdateColumnEntries
        /// replaces its contents wholesale.
        /// </summary>
        private ObservableItems<EntityPropertyEditingDataModel> m_columnEntries = new ObservableItems<EntityPropertyEditingDataModel>();

        [SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public EntityPropertyEditorWindow()
        {
            InitializeComponent();

            // The command's Executed handler receives the selected items as its data context and
            // deletes the non-key rows among them.
            m_columnDeleteCommand = new MenuItemCommand { Text = ResourceStrings.GetString(1711084253), IsEnabled = true };
            m_columnDeleteCommand.Executed += ColumnDeleteCommandOnExecuted;

            // Subscribing on Loaded and unsubscribing on Unloaded keeps this window from staying
            // attached to the static InputListeningService after it leaves the visual tree.
            Loaded += WindowLoaded;
            Unloaded += WindowUnloaded;
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void WindowLoaded(object sender, RoutedEventArgs eventArgs)
        {
            // Add input listener to detect clicks outside this window.
            InputListeningService.MouseDown += InputListeningServiceOnMouseDown;
            // Global key presses are used only to dismiss an open key-cell tooltip.
            InputListeningService.KeyDown += InputListeningServiceOnKeyDown;

            // Moves keyboard focus from the window itself to its first focusable element.
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void WindowUnloaded(object sender, RoutedEventArgs eventArgs)
        {
            // Must mirror WindowLoaded exactly. Otherwise the static service keeps the window
            // alive and calls into it after unload.
            InputListeningService.MouseDown -= InputListeningServiceOnMouseDown;
            InputListeningService.KeyDown -= InputListeningServiceOnKeyDown;
        }

        public CreateOrEditEntityUIParameters GetEditParameters()
        {
            return m_parameters;
        }

        /// <summary>
        /// Assigning the same reference again returns early, so the rows, selection and focus are
        /// not rebuilt. A non-null value sets the title from the edit mode and the provider's
        /// entity term, rebuilds the rows and selects the first row.
        /// </summary>
        public void SetEditParameters(CreateOrEditEntityUIParameters value)
        {
            if (m_parameters == value)
            {
                return;
            }

            m_parameters = value;

            if (m_parameters != null)
            {
                Title = string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(1711082347), m_parameters.EditMode ? ResourceStrings.GetString(1711095846) : ResourceStrings.GetString(1711095851), GetTablesContextInfoProvider().GetEntityTerm(TermCompositionFlags.None));

                UpdateColumnEntries();

                if (ColumnEntries.Count > 0)
                {
                    var entry = ColumnEntries[0];

                    // Batching the selection change raises a single selection notification instead
                    // of one for the Clear and another for the Add.
                    EntityGrid.BeginUpdateSelectedItems();
                    EntityGrid.SelectedItems.Clear();
                    EntityGrid.SelectedItems.Add(entry);
                    EntityGrid.EndUpdateSelectedItems();

                    // Makes the first row the selection anchor in the current column, or in the
                    // Name column when the grid has no current column.
                    SetFocus(entry);
                }
            }
        }

        /// <summary>
        /// The provider is fetched from the service on the first call and cached. Later calls
        /// return the cached instance even if m_parameters has since changed.
        /// </summary>
        private ITablesContextInfoProvider GetTablesContextInfoProvider()
        {
            if (m_tablesContextInfoProvider == null)
                m_tablesContextInfoProvider = m_tablesContextInfoProviderService.Value.GetProvider(m_parameters.Project);

            return m_tablesContextInfoProvider;
        }

        private ITablesProvider GetTablesProvider()
        {
            if (m_tablesProvider == null)
                m_tablesProvider = m_tablesProviderService.Value.GetProvider(m_parameters.Project);

            return m_tablesProvider;
        }

        /// <summary>
        /// Both overloads anchor the selection on the grid's current column, falling back to
        /// NameColumn when none is current. One targets a row by display index, the other by its
        /// data item.
        /// </summary>
        private bool SetFocus(int displayIndex)
        {
            return DataGridUtilities.SetSelectionAnchor(EntityGrid, EntityGrid.CurrentColumn ?? NameColumn, displayIndex);
        }

        private bool SetFocus(object item)
        {
            return DataGridUtilities.SetSelectionAnchor(EntityGrid, EntityGrid.CurrentColumn ?? NameColumn, item);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void UpdateColumnEntries()
        {
            // Row order is built in three stages: first the caller's new properties, then missing
            // ID keys inserted near the top, then the entity's other properties appended.
            var entries = new List<EntityPropertyEditingDataModel>();

            if (m_parameters.NewEntityProperties != null)
            {
                entries.AddRange(m_parameters.NewEntityProperties.Select(x => new EntityPropertyEditingDataModel { Name = x.Name, Type = x.Type, Value = x.Value }));
            }

            foreach (var entry in entries)
            {
                // Only null values are replaced by the type's default. A supplied value is kept as
                // it is, even for a key.
                if (entry.Value == null)
                    entry.Value = TableValueParser.GetDefaultValue(entry.Type);
            }

            // Every name match in this dialog uses the provider's comparer, so whether "Name" and
            // "name" collide depends on that comparer.
            var stringComparer = GetTablesContextInfoProvider().PropertyNameComparer;

            var entity = m_parameters.Entity;
            var keyNames = entity.ID.KeyNames;
            for (var keyIndex = 0; keyIndex < keyNames.Length; keyIndex++)
            {
                var keyName = keyNames[keyIndex];
                var keyProperty = entity.ID.GetKey(keyName);

                // When a new property already has a key's name, that row is reused and marked as
                // the key. It keeps its own value, and only the first match is marked.
                var addEntry = entries.Where(x => stringComparer.Equals(keyName, x.Name)).FirstOrDefault();
                if (addEntry == null)
                {
                    addEntry = new EntityPropertyEditingDataModel
                    {
                        Name = keyProperty.Name,
                        Type = keyProperty.Type,
                        Value = keyProperty.Value ?? TableValueParser.GetDefaultValue(keyProperty.Type)
                    };
                    // A missing key is inserted at its key position, clamped to the end of the
                    // list. Example: rows [A, B] with keys [PK, RK] give [PK, A, B] and then [PK,
                    // RK, A, B]. With no rows at all, the result is [PK] and then [PK, RK].
                    var index = keyIndex > entries.Count ? entries.Count : keyIndex;
                    entries.Insert(index, addEntry);
                }

                addEntry.IsIDProperty = true;
                // tableProperty holds the original key, which OnOk compares against to detect
                // edits.
                addEntry.tableProperty = keyProperty;
            }

            if (entity.HasProperties)
            {
                foreach (var property in entity.Properties)
                {
                    // A property whose name already appears, whether as a new property or as a key
                    // row, is skipped. The earlier row wins and keeps no link to this original.
                    var valueExistsInEntries = entries.Where(x => stringComparer.Equals(property.Name, x.Name)).FirstOrDefault();
                    if (valueExistsInEntries == null)
                    {
                        entries.Add(new EntityPropertyEditingDataModel
                        {
                            Name = property.Name,
                            Type = property.Type,
                            Value = property.Value ?? TableValueParser.GetDefaultValue(property.Type),
                            tableProperty = property
                        });
                    }
                }
            }

            // Replaces the bound collection's contents in a single call rather than assigning a
            // new collection to the property.
            m_columnEntries.OverwriteWith(entries);
        }

        private void OnCancel(object sender, RoutedEventArgs eventArgs)
        {
            // Setting DialogResult closes a window that was shown with ShowDialog, and ShowDialog
            // then returns false.
            DialogResult = false;
        }
        /// <summary>
        /// The grid binds to this collection, and every row edit and deletion acts on it directly.
        /// </summary>
        public ObservableItems<EntityPropertyEditingDataModel> ColumnEntries => m_columnEntries;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnOk(object sender, RoutedEventArgs eventArgs)
        {
            // Checks only key rows whose value is a non-empty string. The first rejection shows
            // the provider's message, naming the row, and returns with the dialog still open.
            foreach (var entry in m_columnEntries.Where(x => x.IsIDProperty && !string.IsNullOrEmpty(x.Value as string)))
            {
                var validationResult = GetTablesContextInfoProvider().ValidateEntityKey(new TablesNameValidationParameters { ValueToValidate = (string)entry.Value });

                if (validationResult != null)
                {
                    m_messageBoxService.Show(validationResult, string.Format(ResourceStrings.GetString(1711095859), entry.Name), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                    return;
                }

            }

            // Check if any changes were made
            var changesMade = false;
            var entity = m_parameters.Entity;
            var comparer = GetTablesContextInfoProvider().PropertyNameComparer;
            //If this is Editing and the number of properties dont match, then there is a change somewhere
            if (m_parameters.EditMode)
            {
                // In edit mode, a change is assumed when the number of non-key rows differs from
                // the entity's property count. Example: 3 properties with IDKeyCount 2 match 5
                // rows, but not 4 rows.
                if (entity.Properties.Count != (m_columnEntries.Count - GetTablesProvider().IDKeyCount))
                    changesMade = true;

                // Each row is checked against the original it was built from. A row without an
                // original (a new row), a renamed row or a changed value each counts as a change.
                // Values are compared with object.Equals, so boxed values compare by their own
                // Equals.
                foreach (var entry in m_columnEntries)
                {
                    var original = entry.tableProperty;
                    if (original == null)
                    {
                        changesMade = true;
                    }
                    else if (!comparer.Equals(entry.Name, original.Name))
                    {
                        changesMade = true;
                    }
                    else if (!Equals(entry.Value, original.Value))
                    {
                        changesMade = true;
                        //This handles the case where we are editing an entity, but there is a primary or partition key that needs to be changed
                        if (entry.IsIDProperty)
                        {
                            // A changed key value switches the parameters out of edit mode before
                            // they go back to the caller, and the scan stops because a change is
                            // already known.
                            m_parameters.EditMode = false;
                            break;
                        }
                    }
                }

                //Nothing changed but we clicked OK
                if (!changesMade)
                {
                    // An OK click with nothing changed in edit mode closes the dialog as a cancel,
                    // and the entity is left untouched.
                    DialogResult = false;
                    return;
                }
            }

            // The entity's properties are rebuilt from scratch in grid order, so rows deleted in
            // the grid disappear from the entity. Key rows go to the entity ID and all other rows
            // become typed properties. Create mode reaches this step without any change check.
            entity.Properties.Clear();
            foreach (var entry in m_columnEntries)
            {
                if (entry.IsIDProperty)
                {
                    entity.ID.SetKey(entry.Name, entry.Value);
                }
                else
                {
                    entity.Properties.SetProperty(entry.Name, entry.Type, entry.Value);
                }
            }

            DialogResult = true;
        }

        private void WindowOnClosing(object sender, CancelEventArgs eventArgs)
        {
            // Read by DataGridOnCellEditEnding so that edits committed during shutdown are not
            // validated.
            m_closing = true;
        }

        private void OnCloseCommandExecuted(object sender, ExecutedRoutedEventArgs eventArgs)
        {
            // After any deletion, this handler leaves DialogResult untouched.
            if (!m_rowsDeleted)
            {
                DialogResult = false;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
        protected override void OnPreviewKeyDown(KeyEventArgs eventArgs)
        {
            // Listen for key strokes on the property collection grid.
            if (eventArgs.Key == Key.Return)
            {
                // Enter on a focused key cell first runs the tooltip logic with no mouse
                // arguments. The tooltip opens below the cell, and the key checks further down
                // still run.
                var cell = Keyboard.FocusedElement as DataGridCell;
                if (cell != null)
                {
                    Cell_MouseOverSaveValueType(cell, null);
                }
            }

            // Handle tabbing through the grid and the OK/Cancel buttons.
            if (eventArgs.Key == Key.Tab)
            {
                // Tab moves focus through grid, OK, Cancel and back to the grid; Shift+Tab goes
                // the opposite way. When focus is elsewhere this returns false, and default Tab
                // handling continues.
                if (SwitchFocusFromGridToOkCancel(!((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)))
                {
                    eventArgs.Handled = true;
                    return;
                }
            }
            else if (eventArgs.Key == Key.Delete && !DataGridUtilities.GetIsEditingCurrentCell(EntityGrid))
            {
                // Cell editing will handle the deletion of text. Only delete rows if the cells are not in edit mode.
                if (DeleteSelectedRows())
                {
                    // Delete removes rows only outside cell editing, and is marked handled only
                    // when at least one row was actually removed.
                    eventArgs.Handled = true;
                    return;
                }
            }
            else if (eventArgs.Key == Key.Return && EntityGrid.IsKeyboardFocusWithin && !DataGridUtilities.GetIsEditingCurrentCell(EntityGrid))
            {
                // Enter on a grid that is not editing starts editing the current cell instead of
                // letting the grid move to the next row.
                EntityGrid.BeginEdit();
                eventArgs.Handled = true;
                return;
            }

            // Swallow Shift+Tab and Shift+Enter that were not handled above.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Any Shift+Tab or Shift+Enter that reaches this point is swallowed, so the grid's
                // own reverse navigation never runs.
                switch (eventArgs.Key)
                {
                    case Key.Tab:
                    case Key.Return:
                        eventArgs.Handled = true;
                        return;
                }
            }

            switch (eventArgs.Key)
            {
                case Key.End:
                case Key.Home:

                    // Home and End move or extend the row selection when no cell is being edited.
                    if (!DataGridUtilities.GetIsEditingCurrentCell(EntityGrid))
                        HandleHomeEndKey(eventArgs);
                    
                    break;
            }

            // The base call lets the window's normal key processing run for keys not handled
            // above.
            base.OnPreviewKeyDown(eventArgs);
        }

        private void HandleHomeEndKey(KeyEventArgs eventArgs)
        {
            // With an empty grid there is no row to select, and the key passes on unhandled.
            if (EntityGrid.Items.Count == 0)
            {
                return;
            }
            var rowHomeEnd = eventArgs.Key == Key.Home;
            if (eventArgs.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                //move the selection to the first or last row
                var curRowIndex = rowHomeEnd ? 0 : EntityGrid.Items.Count - 1;
                var curItem = EntityGrid.Items[curRowIndex];
                EntityGrid.BeginUpdateSelectedItems();
                EntityGrid.SelectedItems.Clear();
                EntityGrid.SelectedItems.Add(curItem);
                EntityGrid.EndUpdateSelectedItems();

                EntityGrid.CurrentItem = curItem;

                SetFocus(curItem);

                FocusCurrentCell();

                var scroller = GetScrollViewer();
                if (scroller != null)
                {
                    if (rowHomeEnd)
                    {
                        scroller.ScrollToHome();
                    }
                    else
                    {
                        scroller.ScrollToEnd();
                    }
                }
                eventArgs.Handled = true;
            }
            else if (eventArgs.KeyboardDevice.Modifiers == ModifierKeys.Shift)
            {
                //with shift extend the selection to the first or last row
                var firstItemSelected = 0;

                var currentCell = EntityGrid.CurrentCell;
                // The current cell's row is the starting point. IndexOf returns -1 when the
                // current item is not in Items.
                firstItemSelected = EntityGrid.Items.IndexOf(currentCell.Item);

                EntityGrid.BeginUpdateSelectedItems();

                // check for selection being expanded in both directions first, if detected flip the cell focus accordingly
                var count = CountSelectedItems(firstItemSelected, rowHomeEnd);
                if (count == EntityGrid.SelectedItems.Count)
                {
                    firstItemSelected += rowHomeEnd ? count - 1 : -(count - 1);
                }
                else
                {
                    // Checks the other direction. Example: current row 5 with {3, 4, 5} selected
                    // and End pressed counts 3 backward, so the anchor becomes 3 and rows 3 to the
                    // last are selected. If neither block covers the selection, the anchor stays
                    // on the current row.
                    count = CountSelectedItems(firstItemSelected, !rowHomeEnd);
                    if (count == EntityGrid.SelectedItems.Count)
                    {
                        firstItemSelected += rowHomeEnd ? -(count - 1) : count - 1;
                    }
                }

                EntityGrid.SelectedItems.Clear();

                if (rowHomeEnd)
                {
                    for (int i = 0; i <= firstItemSelected; i++)
                    {
                        EntityGrid.SelectedItems.Add(EntityGrid.Items[i]);
                    }
                    firstItemSelected = 0;
                }
                else
                {
                    // Math.Max keeps a start of -1, from a current item not found in Items, from
                    // indexing before the first row.
                    for (int i = Math.Max(0, firstItemSelected); i < EntityGrid.Items.Count; ++i)
                    {
                        EntityGrid.SelectedItems.Add(EntityGrid.Items[i]);
                    }
                    firstItemSelected = EntityGrid.Items.Count - 1;
                }
                EntityGrid.EndUpdateSelectedItems();
                // The current item moves to the end row that was reached, either 0 or the last
                // row, and the selection anchor follows it.
                EntityGrid.CurrentItem = EntityGrid.Items[firstItemSelected];
                SetFocus(EntityGrid.CurrentItem);
                eventArgs.Handled = true;

            }
        }

        /// <summary>
        /// Counts consecutive selected items starting at index, going forward when increment is
        /// true and backward otherwise. It returns 0 when index is out of range or the item at
        /// index is not selected.
        /// </summary>
        private int CountSelectedItems(int index, bool increment)
        {
            if (index < 0 || index >= EntityGrid.Items.Count)
            {
                return 0;
            }

            var count = 0;
            if (increment)
            {
                for (var i = index; i <= EntityGrid.Items.Count - 1; ++i)
                {
                    var item = EntityGrid.Items[i];
                    if (!EntityGrid.SelectedItems.Contains(item))
                    {
                        break;
                    }
                    count++;
                }
            }
            else
            {
                for (var i = index; i >= 0; --i)
                {
                    var item = EntityGrid.Items[i];
                    if (!EntityGrid.SelectedItems.Contains(item))
                    {
                        break;
                    }
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Focuses the first column of the current row. It does nothing when there is no current
        /// item or the item is not in Items.
        /// </summary>
        private void FocusCurrentCell()
        {
            var item = EntityGrid.CurrentItem;
            if (item == null)
            {
                return;
            }

            var rowIndex = EntityGrid.Items.IndexOf(item);
            if (rowIndex < 0)
            {
                return;
            }

            FocusRowCell(rowIndex);
        }

        /// <summary>
        /// Returns false for an out-of-range index or an empty grid. For any in-range index it
        /// returns true, even when GetCell finds no cell to focus.
        /// </summary>
        public bool FocusRowCell(int rowIndex)
        {
            if (rowIndex < 0 || EntityGrid.Items.Count == 0)
            {
                return false;
            }

            if (rowIndex > EntityGrid.Items.Count - 1)
            {
                return false;
            }

            var cell = DataGridUtilities.GetCell(EntityGrid, rowIndex, 0);
            if (cell != null)
            {
                cell.Focus();
            }
            return true;
        }

        /// <summary>
        /// A null result is not cached, so the visual tree is searched again on the next call.
        /// </summary>
        private ScrollViewer GetScrollViewer()
        {
            if (m_scrollViewer == null)
                m_scrollViewer = VisualTreeUtilities.GetVisualChild<ScrollViewer>(EntityGrid);

            return m_scrollViewer;
        }

        /// <summary>
        /// The setter replaces the imported service, and OpenColumnContextMenu uses whichever
        /// instance is current.
        /// </summary>
        public IContextMenuService GetContextMenuService()
        {
            return m_contextMenuService;
        }

        public void SetContextMenuService(IContextMenuService contextMenuService)
        {
            m_contextMenuService = contextMenuService;
        }

        /// <summary>
        /// Implements a three-stop Tab cycle: grid, then OK, then Cancel. forward is false for
        /// Shift+Tab. Returning true tells the caller to mark the key handled.
        /// </summary>
        private bool SwitchFocusFromGridToOkCancel(bool forward)
        {
            if (OkButton.IsFocused)
            {
                if (forward)
                {
                    CancelButton.Focus();
                }
                else
                {
                    FocusSelectedCell();
                }
                return true;
            }

            if (CancelButton.IsFocused)
            {
                if (forward)
                {
                    FocusSelectedCell();
                }
                else
                {
                    OkButton.Focus();
                }
                return true;
            }

            if (EntityGrid.IsKeyboardFocusWithin)
            {
                if (forward)
                {
                    OkButton.Focus();
                }
                else
                {
                    CancelButton.Focus();
                }
                return true;
            }

            return false;
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void FocusSelectedCell()
        {
            // The grid gets focus first. Then the Name cell of the selected row gets it, when that
            // row is selected and its cell exists.
            EntityGrid.Focus();
            var itemIndex = EntityGrid.Items.IndexOf(EntityGrid.SelectedItem);
            if (itemIndex >= 0)
            {
                DataGridUtilities.GetCell(EntityGrid, itemIndex, NameColumn.DisplayIndex)?.Focus();
            }
        }

        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The action is cleared before it is dispatched, so it runs once even if a
            // current-cell change also fires. Handled stops this selection change from bubbling
            // further.
            if (m_deferredAction != null)
            {
                var action = m_deferredAction;
                m_deferredAction = null;
                Dispatcher.BeginInvoke(action);
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Compares the item's ToString result ordinally with a resource string. Matching items
        /// start editing on the first click and never count as deletable in the context menu.
        /// </summary>
        private static bool IsEnabledDataGridCell(object obj)
        {
            return obj.ToString().Equals(ResourceStrings.GetString(1711083651), StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets the property entry that the specified point is over.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>The property entry that the point is over, null if not over any entry.</returns>
        public EntityPropertyEditingDataModel GetEntityAtPoint(Point point)
        {
            var cell = DataGridUtilities.GetCellFromPoint(EntityGrid, point);
            if (cell != null)
            {
                var entry = cell.DataContext as EntityPropertyEditingDataModel;
                if (entry != null)
                {
                    return entry;
                }
            }
            return null;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void DataGridMouseDown(object sender, MouseButtonEventArgs eventArgs)
        {
            // The point is taken relative to the grid. A row hit outside the selection becomes the
            // only selected row, while a hit inside the selection only moves the current item, so
            // an existing multi-row selection survives the click.
            var entryCollection = GetEntityAtPoint(eventArgs.GetPosition(EntityGrid));
            if (entryCollection != null)
            {
                if (!EntityGrid.SelectedItems.Contains(entryCollection))
                {
                    EntityGrid.SelectedItem = entryCollection;
                    EntityGrid.CurrentItem = entryCollection;
                    SetFocus(entryCollection);
                }
                else
                {
                    EntityGrid.CurrentItem = entryCollection;
                }
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void DataGridContextMenuOpening(object sender, MouseButtonEventArgs eventArgs)
        {
            // Opens the menu only over a cell whose row is a realized container of this grid.
            // Clicks on empty grid space show no menu.
            var dataGridRow = GetDataGridRowAtPoint(eventArgs.GetPosition(EntityGrid));
            if (dataGridRow == null)
            {
                return;
            }

            if (EntityGrid.ItemContainerGenerator.IndexFromContainer(dataGridRow) < 0)
            {
                return;
            }

            OpenColumnContextMenu();
        }

        private void Cell_MouseOverSaveValueType(DataGridCell cell, MouseButtonEventArgs mouseEventArgs)
        {
            // The tooltip applies only to the Name and Key cells of key rows.
            var entry = cell.DataContext as EntityPropertyEditingDataModel;
            if (entry == null || !entry.IsIDProperty || (cell.Column != NameColumn && cell.Column != KeyColumn)) return;
            // A click while a tooltip cell exists closes that tooltip, except on a double click.
            // The second click of a double click therefore leaves it in place.
            if (m_mouseOverCell != null)
            {
                if (mouseEventArgs != null && mouseEventArgs.ClickCount == 2)
                {
                    return;
                }

                CloseToolTip();
            }
            else if (cell.IsFocused)
            {
                cell.ToolTip = null;
                if (mouseEventArgs != null)
                {
                    cell.MouseLeftButtonUp += DataGridCellMouseLeftButtonUp;
                    cell.MouseLeave += DataGridCellMouseLeave;
                    return;
                }
                DataGridCell_MouseOverSaveValueType(cell, PlacementMode.Bottom);
            }
        }

        /// <summary>
        /// Closes the tooltip and removes the pending mouse handlers. It also clears ToolTip, so
        /// the next show builds a new tooltip instead of returning early on the old one.
        /// </summary>
        private void CloseToolTip()
        {
            if (m_mouseOverCell == null)
                return;

            var tooltip = m_mouseOverCell.ToolTip as ToolTip;
            if (tooltip != null)
            {
                tooltip.IsOpen = false;
            }

            m_mouseOverCell.MouseLeftButtonUp -= DataGridCellMouseLeftButtonUp;
            m_mouseOverCell.MouseLeave -= DataGridCellMouseLeave;

            m_mouseOverCell.ToolTip = null;
            m_mouseOverCell = null;
        }

        private void DataGridCellMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the cell before release cancels the pending tooltip by dropping both
            // one-shot handlers.
            var cell = (DataGridCell)sender;
            cell.MouseLeave -= DataGridCellMouseLeave;
            cell.MouseLeftButtonUp -= DataGridCellMouseLeftButtonUp;
        }
        private void DataGridCellMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var cell = (DataGridCell)sender;
            // Both handlers are removed before showing, so one press and release shows the tooltip
            // once, at the mouse position.
            cell.MouseLeftButtonUp -= DataGridCellMouseLeftButtonUp;
            cell.MouseLeave -= DataGridCellMouseLeave;
            DataGridCell_MouseOverSaveValueType(cell, PlacementMode.Mouse);
        }

        private void DataGridCell_MouseOverSaveValueType(DataGridCell cell, PlacementMode placement)
        {
            // The cell is recorded before the column checks. A cell that already has a tooltip is
            // still tracked, so later clicks and keys can close it.
            m_mouseOverCell = cell;

            string text;
            if (cell.Column == NameColumn)
            {
                text = ResourceStrings.GetString(1711096028);
            }
            else if (cell.Column == KeyColumn)
            {
                text = ResourceStrings.GetString(1711095937);
            }
            else return;

            // A cell that already carries a tooltip is not given a second one.
            if (cell.ToolTip != null) return;

            var tooltip = new ToolTip { Content = text, PlacementTarget = cell, Placement = placement };
            DispatcherTimer tooltipTimer = null;

            // Both the timer tick and the tooltip's Closed event run this function. It stops the
            // timer, and it closes only when this cell is still the tracked one, so an older timer
            // cannot close a newer tooltip on another cell.
            void HideToolTip(object sender, EventArgs e)
            {
                tooltipTimer?.Stop();
                if (m_mouseOverCell == cell)
                {
                    CloseToolTip();
                }
            }

            cell.ToolTip = tooltip;
            tooltip.Closed += HideToolTip;
            tooltip.IsOpen = true;
            tooltipTimer = new DispatcherTimer();
            // The timer uses the default ShowDuration from the framework's ToolTipService
            // metadata, so a manually opened tooltip still goes away after the usual display time.
            tooltipTimer.Interval = TimeSpan.FromMilliseconds((int)ToolTipService.ShowDurationProperty.DefaultMetadata.DefaultValue);
            tooltipTimer.Tick += HideToolTip;
            tooltipTimer.Start();
        }

        private void DataGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            // Walks up from the visual element actually clicked to its cell, so clicks on text
            // inside the cell still count.
            var cell = VisualTreeUtilities.GetVisualParent<DataGridCell>((DependencyObject)eventArgs.OriginalSource, false);
            if (cell != null)
            {
                Cell_MouseOverSaveValueType(cell, eventArgs);
            }

            var row = GetDataGridRowAtPoint(eventArgs.GetPosition(EntityGrid));
            // A click outside any row commits an edit in progress and consumes the click. A click
            // inside the open type drop-down is let through, because its popup is not within a
            // row.
            if (row == null)
            {
                if (m_columnTypeCombo != null &&
                    VisualTreeUtilities.GetVisualChild<Popup>(m_columnTypeCombo).Child.IsAncestorOf((DependencyObject) eventArgs.OriginalSource))
                {
                    return;
                }

                if (DataGridUtilities.GetIsEditingCurrentCell(EntityGrid))
                {
                    EntityGrid.CommitEdit();
                    eventArgs.Handled = true;
                }

                return;
            }

            // Rows matched by IsEnabledDataGridCell begin editing on the first click. The begin is
            // dispatched so that the grid finishes its own mouse handling first.
            if (IsEnabledDataGridCell(row.Item) && !DataGridUtilities.GetIsEditingCurrentCell(EntityGrid))
            {
                EntityGrid.CurrentItem = row.Item;
                Dispatcher.BeginInvoke(new Action(OpenDataGridEditCellTextBox));
                return;
            }

            // A second click on a row that is already selected moves the current cell to the
            // clicked column and begins editing it after the grid's own click processing.
            if (row.IsSelected && !DataGridUtilities.GetIsEditingCurrentCell(EntityGrid))
            {
                var targetCell = DataGridUtilities.GetCellFromPoint(EntityGrid, eventArgs.GetPosition(EntityGrid));
                if (targetCell != null)
                {
                    EntityGrid.CurrentItem = row.Item;
                    EntityGrid.CurrentColumn = targetCell.Column;
                    Dispatcher.BeginInvoke(new Action(BeginEditCurrentCellTextBox));
                }
            }
        }

        private DataGridRow GetDataGridRowAtPoint(Point point)
        {
            DataGridCell cell = DataGridUtilities.GetCellFromPoint(EntityGrid, point);
            if (cell == null)
                return null;

            return DataGridUtilities.GetRow(cell);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OpenColumnContextMenu()
        {
            // The live SelectedItems collection is also passed to the menu as its data context,
            // and the delete command later reads it from there.
            var selectedItems = EntityGrid.SelectedItems;

            if (selectedItems == null || selectedItems.Count < 1)
            {
                return;
            }

            var deletableSelectionFound = false;
            // Deletion is offered only when at least one selected item is neither matched by
            // IsEnabledDataGridCell nor a key row. Otherwise the command is shown disabled.
            foreach (var item in selectedItems)
            {
                if (!IsEnabledDataGridCell(item))
                {
                    var entry = item as EntityPropertyEditingDataModel;
                    if (entry == null || !entry.IsIDProperty)
                    {
                        deletableSelectionFound = true;
                        break;
                    }
                }
            }

            m_columnDeleteCommand.IsEnabled = deletableSelectionFound;

            var itemGroups = new[]
            {
                new MenuItemGroup
                {
                    ItemCommands = new[] {m_columnDeleteCommand}
                },
            };

            var contextMenu = GetContextMenuService().MakeContextMenu(itemGroups, selectedItems);
            // Placement is set relative to the window, with no explicit offset.
            contextMenu.PlacementTarget = this;
            contextMenu.Closed += ColumnContextMenuClosed;
            contextMenu.IsOpen = true;

            // Keep the row highlighted while the menu is open.
            m_columnDeleteRow = DataGridUtilities.GetRow(EntityGrid, EntityGrid.SelectedItem);
            if (m_columnDeleteRow != null)
            {
                var selectedHighlightBrush = EntityGrid.TryFindResource(SystemColors.HighlightBrushKey);
                var selectedHighlightTextBrush = EntityGrid.TryFindResource(SystemColors.HighlightTextBrushKey);

                if (selectedHighlightBrush != null && selectedHighlightTextBrush != null)
                {
                    if (!m_columnDeleteRow.Resources.Contains(SystemColors.InactiveSelectionHighlightBrushKey))
                    {
                        m_columnDeleteRow.Resources.Add(SystemColors.InactiveSelectionHighlightBrushKey, selectedHighlightBrush);
                    }

                    if (!m_columnDeleteRow.Resources.Contains(SystemColors.InactiveSelectionHighlightTextBrushKey))
                    {
                        m_columnDeleteRow.Resources.Add(SystemColors.InactiveSelectionHighlightTextBrushKey, selectedHighlightTextBrush);
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        private void ColumnContextMenuClosed(object sender, RoutedEventArgs eventArgs)
        {
            ((ContextMenu) sender).Closed -= ColumnContextMenuClosed;

            // Clear saved Highlight brush/ text brush.
            if (m_columnDeleteRow != null)
            {
                // Removes both brush overrides so the row goes back to normal inactive-selection
                // colors.
                m_columnDeleteRow.Resources.Remove(SystemColors.InactiveSelectionHighlightBrushKey);
                m_columnDeleteRow.Resources.Remove(SystemColors.InactiveSelectionHighlightTextBrushKey);
                m_columnDeleteRow = null;
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool DeleteSelectedRows()
        {
            // Delete only acts when keyboard focus is inside the grid.
            if (!EntityGrid.IsKeyboardFocusWithin)
            {
                return false;
            }

            var selectedItems = EntityGrid.SelectedItems;
            if (selectedItems == null)
            {
                return false;
            }

            // The selection is copied first because removing rows changes SelectedItems while it
            // is being iterated.
            return DeleteEntriesInternal(selectedItems.OfType<EntityPropertyEditingDataModel>().ToList());
        }

        private void ColumnDeleteCommandOnExecuted(object sender, MenuItemCommandExecutedEventArgs eventArgs)
        {
            // The menu's data context is the SelectedItems list given to MakeContextMenu. It is
            // copied before deletion for the same reason as in DeleteSelectedRows.
            var selectedItems = (IList)(eventArgs.DataContext);
            DeleteEntriesInternal(selectedItems.OfType<EntityPropertyEditingDataModel>().ToList());
        }

        /// <summary>
        /// Delete entries from the model and select the proper UI element for focus once there are no items selected.
        /// </summary>
        /// <param name="collectionItemsToDelete">The entries to delete.</param>
        private bool DeleteEntriesInternal(IList<EntityPropertyEditingDataModel> collectionItemsToDelete)
        {
            // Key rows, null items and items no longer in the collection are skipped. Only the
            // last removed row decides where the selection goes afterward.
            var deleteAny = false;
            var deleteIndex = -1;
            foreach (var item in collectionItemsToDelete)
            {
                if (item != null && !item.IsIDProperty)
                {
                    var colIndex = m_columnEntries.IndexOf(item);
                    if (colIndex != -1)
                    {
                        deleteAny = true;
                        deleteIndex = colIndex;
                        // The follow-up index is the next position when a row follows, and
                        // otherwise the previous one. Example: with 3 rows, deleting row 2 gives
                        // index 1, which is the new last row. Deleting the only row gives -1, and
                        // no row is selected.
                        if (m_columnEntries.Count > deleteIndex + 1)
                        {
                            ++deleteIndex;
                        }
                        else
                        {
                            --deleteIndex;
                        }
                        m_columnEntries.RemoveAt(colIndex);
                    }
                }
            }

            if (deleteAny)
            {
                m_rowsDeleted = true;
            }
            else
            {
                // When nothing was removed, false is returned, and neither selection nor the
                // m_rowsDeleted flag changes.
                return deleteAny;
            }

            if (deleteIndex >= 0)
            {
                EntityGrid.SelectedIndex = deleteIndex;
                SetFocus(deleteIndex);
            }

            // Dispatched so that the grid has regenerated its rows before the first cell of the
            // selected row is focused.
            Dispatcher.BeginInvoke(new Action(SetDataGridFocusFromRow));
            return deleteAny;
        }

        private void EditTextBoxOnGotFocus(object sender, RoutedEventArgs eventArgs)
        {
            // Select-all is dispatched so that it runs after the focus and mouse processing that
            // would otherwise place the caret and clear the selection.
            Dispatcher.BeginInvoke(new Action<object>(textBox => (textBox as TextBox)?.SelectAll()), sender);
        }

        /// <summary>
        /// Finds the row's index from its data item. It then returns the first visual child of type
        /// T inside the cell at that column, or whatever the utility returns when none exists.
        /// </summary>
        private T GetCellChild<T>(DataGridRow row, int columnIndex) where T : class
        {
            var entry = row.DataContext as EntityPropertyEditingDataModel;
            var rowIndex = EntityGrid.Items.IndexOf(entry);
            return VisualTreeUtilities.GetVisualChild<T>(DataGridUtilities.GetCell(EntityGrid, rowIndex, columnIndex));
        }

        private void DataGridOnBeginningEdit(object sender, DataGridBeginningEditEventArgs eventArgs)
        {
            // Key rows cannot have their Name or Key cell edited. Only their Value cell opens for
            // editing.
            if (((EntityPropertyEditingDataModel)EntityGrid.CurrentItem).IsIDProperty)
            {
                if (eventArgs.Column == NameColumn || eventArgs.Column == KeyColumn)
                {
                    eventArgs.Cancel = true;
                    return;
                }
            }

            //Boolean values are picked from a drop-down, open it once the editing element exists
            if ((eventArgs.Column == KeyColumn ||eventArgs.Column == ValueColumn))
            {
                var entry = eventArgs.Row.DataContext as EntityPropertyEditingDataModel;
                if (entry!= null && TableValueParser.IsBooleanType(entry.Type))
                {
                    // The combo box exists only after editing has begun, so its drop-down is
                    // opened in a dispatched callback.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var comboBox = GetCellChild<ComboBox>(eventArgs.Row, eventArgs.Column.DisplayIndex);
                        if (comboBox != null)
                        {
                            comboBox.IsDropDownOpen = true;
                        }
                    }));
                }
            }
        }
        /// <summary>
        /// Cell editing must be complete before updating focus. Add a deferred call that will be fired on selection changed.
        /// </summary>
        private void DataGridOnCellEditEnding(object sender, DataGridCellEditEndingEventArgs eventArgs)
        {
            // During window close, edits end without validation or follow-up conversion.
            if (m_closing)
            {
                return;
            }

            // The editing text box is looked up only on the paths that read it.
            var textEditValue = new Lazy<TextBox>(() => VisualTreeUtilities.GetVisualChild<TextBox>(eventArgs.EditingElement));

            if (eventArgs.EditAction == DataGridEditAction.Cancel)
            {
                // Cancelling an edit on a row that was never named also cancels that row's pending
                // edit in a later dispatch, which discards the unfinished row.
                if (((EntityPropertyEditingDataModel)eventArgs.Row.DataContext).Name == null)
                {
                    //Call this later as it reloads the cell
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        EntityGrid.CancelEdit();
                    }));
                }
                return;
            }

            EntityPropertyEditingDataModel editingItem = (EntityPropertyEditingDataModel)eventArgs.Row.DataContext;

            if (eventArgs.Column == ValueColumn)
            {
                //verify for typed values that the text can be converted
                if (TableValueParser.IsTypedValue(editingItem.Type) && !TableValueParser.IsValidOrUntyped(editingItem.Type, textEditValue.Value.Text))
                {
                    m_messageBoxService.Show(ResourceStrings.GetString(1711095986), ResourceStrings.GetString(1711096165), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                    HandleError(eventArgs, textEditValue.Value);
                    return;
                }

                if (editingItem.IsIDProperty)
                {
                    // Key values are validated after trimming, with the same provider rule OnOk
                    // applies.
                    var entry = textEditValue.Value.Text.Trim();
                    var validationResult = GetTablesContextInfoProvider().ValidateEntityKey(new TablesNameValidationParameters { ValueToValidate = entry });

                    if (validationResult != null)
                    {
                        m_messageBoxService.Show(validationResult, ResourceStrings.GetString(1711096165), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                        HandleError(eventArgs, textEditValue.Value);
                        return;
                    }
                }
            }
            else if (eventArgs.Column == NameColumn)
            {
                var entry = textEditValue.Value.Text.Trim();
                var nameItem = eventArgs.Row.DataContext as EntityPropertyEditingDataModel;

                // An empty name on a row that has no name yet cancels the edit rather than showing
                // a validation error.
                if (nameItem.Name == null && string.IsNullOrEmpty(entry))
                {
                    EntityGrid.CancelEdit();
                    return;
                }

                var nameValidationResult = GetTablesContextInfoProvider().ValidateEntityPropertyName(new TablesNameValidationParameters { ValueToValidate = entry });

                if (nameValidationResult != null)
                {
                    m_messageBoxService.Show(nameValidationResult, ResourceStrings.GetString(1711096165), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                    HandleError(eventArgs, textEditValue.Value);
                    return;
                }

                var stringComparer = GetTablesContextInfoProvider().PropertyNameComparer;

                // Duplicate names are found with the provider's comparer. The edited row itself is
                // excluded, so re-entering its own name is accepted.
                var checkEntry = new Lazy<EntityPropertyEditingDataModel>(() => m_columnEntries.Where(x => stringComparer.Equals(entry, x.Name)).FirstOrDefault());

                if (checkEntry.Value != null && checkEntry.Value != nameItem)
                {
                    m_messageBoxService.Show(ResourceStrings.GetString(1711096074), ResourceStrings.GetString(1711096165), MessageBoxUIButton.OK, MessageBoxUIImage.Error);

                    HandleError(eventArgs, textEditValue.Value);
                    return;
                }
            }

            // Once the edit is committed, convert the entered value to the property's type.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                object convertedValue;
                if (TableValueParser.TryParseValue(editingItem.Type, editingItem.Value == null ? null : editingItem.Value.ToString(), out convertedValue))
                {
                    editingItem.Value = convertedValue;
                }
            }));
        }

        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        private void HandleError(DataGridCellEditEndingEventArgs eventArgs, TextBox textBox)
        {
            // Cancelling the edit-ending keeps the cell in edit mode, so the user can correct the
            // text in place.
            eventArgs.Cancel = true;
            textBox.SelectAll();
            textBox.Focus();
            var editingItem = eventArgs.Row.DataContext as EntityPropertyEditingDataModel;
            // Requeue focus command after text box has focus, otherwise cell editing may be lost.
            m_deferredAction = () =>
            {
                var index = m_columnEntries.IndexOf(editingItem);
                DataGridUtilities.GetCell(EntityGrid, index, eventArgs.Column.DisplayIndex);
                EntityGrid.CurrentColumn = eventArgs.Column;
                EntityGrid.SelectedItem = editingItem;
                SetFocus(editingItem);

                textBox.SelectAll();
                textBox.Focus();
            };
        }

        private void DataGridOnInitializingNewItem(object sender, InitializingNewItemEventArgs eventArgs)
        {
            var model = (EntityPropertyEditingDataModel)eventArgs.NewItem;
            // New rows start as String properties with that type's default value.
            model.Type = TableEntityPropertyType.String;
            model.Value = TableValueParser.GetDefaultValue(model.Type);
            var rowIndex = m_columnEntries.IndexOf(model);
            // Set the initial focus at this point, once the focus is set to this data grid all other events will handle context switching.
            DataGridUtilities.GetCell(EntityGrid, rowIndex, NameColumn.DisplayIndex).Focus();
            EntityGrid.CurrentColumn = NameColumn;
            EntityGrid.BeginEdit();

        }

        private void DataGridOnCurrentCellChanged(object sender, EventArgs eventArgs)
        {
            // Runs the same pending one-shot action as OnSelectionChanged, whichever of the two
            // events fires first.
            if (m_deferredAction != null)
            {
                var action = m_deferredAction;
                m_deferredAction = null;
                Dispatcher.BeginInvoke(action);
            }
        }
        private void DataGridOnComboxBoxValueChanged(object sender, SelectionChangedEventArgs eventArgs)
        {
            // Selection changes without both an old and a new type are ignored, such as the first
            // population of the combo box, as is reselecting the same type.
            if (eventArgs.RemovedItems.Count < 1 || eventArgs.AddedItems.Count < 1)
            {
                return;
            }

            var before = (TableEntityPropertyType)eventArgs.RemovedItems[0];
            var after = (TableEntityPropertyType)eventArgs.AddedItems[0];

            if (before == after)
            {
                return;
            }

            var entry = (EntityPropertyEditingDataModel)((ComboBox)sender).DataContext;
            if (entry == null)
            {
                return;
            }

            // Convert the value type back to a string and try to convert it to the new type.
            var value = entry.Value == null ? null : entry.Value.ToString();
            object convertedValue;
            if (!TableValueParser.TryParseValue(after, value, out convertedValue))
            {
                convertedValue = TableValueParser.GetDefaultValue(after);
            }

            entry.Value = convertedValue;
        }

        private void DataGridMouseLeftDown(object sender, MouseButtonEventArgs mouseEventArgs)
        {
            // Cancels any cell edit in progress when this mouse handler fires.
            if (DataGridUtilities.GetIsEditingCurrentCell(EntityGrid))
            {
                EntityGrid.CancelEdit();
            }
        }

        private void DataGridOnTypeComboBoxDropDownOpened(object sender, EventArgs eventArgs)
        {
            // Tracked so that clicks inside the open popup are not treated as clicks outside the
            // grid.
            m_columnTypeCombo = sender as ComboBox;
        }

        private void DataGridOnTypeComboBoxDropDownClosed(object sender, EventArgs eventArgs)
        {
            m_columnTypeCombo = null;
            if (DataGridUtilities.GetIsEditingCurrentCell(EntityGrid))
            {
                // Committing after the drop-down closes writes the chosen type without the user
                // leaving the cell. It is dispatched so the combo box finishes updating its
                // selection first.
                Dispatcher.BeginInvoke(new Action(CommitEditCurrentCellTextBox));
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void InputListeningServiceOnMouseDown(object sender, InputListenerMouseEventArgs e)
        {
            // The listener's location is treated as a screen point, and IsPointInsideControl
            // converts it per element.
            var point = new Point(e.Location.X, e.Location.Y);
            // Check if the tooltip must be closed for the current cell.
            if (m_mouseOverCell != null)
            {
                // If the click was not on the row record, close the tool tip.
                if (e.Button != System.Windows.Forms.MouseButtons.Left || !IsPointInsideControl(m_mouseOverCell, point))
                {
                    CloseToolTip();
                }
            }

            if (m_columnTypeCombo != null && m_columnTypeCombo.IsDropDownOpen)
            {
                // A click on OK or Cancel closes an open type drop-down, so the popup does not
                // remain over the dialog as it handles the button.
                if (IsPointInsideControl(OkButton, point) || IsPointInsideControl(CancelButton, point))
                {
                    m_columnTypeCombo.IsDropDownOpen = false;
                }
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void InputListeningServiceOnKeyDown(object sender, InputListenerKeyEventArgs e)
        {
            if (m_mouseOverCell != null)
            {
                var tooltip = m_mouseOverCell.ToolTip as ToolTip;
                if (tooltip != null)
                {
                    if (tooltip.IsOpen)
                    {
                        // Any key closes an open tooltip. Escape and Enter are also eaten, so they
                        // only dismiss the tooltip and do not cancel the dialog or commit an edit.
                        CloseToolTip();

                        //If user hit ESC or Enter while tooltip is open, eat that key to clear it and focus back to grid
                        if (e.KeyCode == System.Windows.Forms.Keys.Escape || e.KeyCode == System.Windows.Forms.Keys.Return)
                        {
                            e.EatKey = true;
                        }
                    }
                }
            }
        }

        private static bool IsPointInsideControl(UIElement element, Point point)
        {
            // Converts the screen point into the element's own coordinates and tests it against
            // its rendered bounds. Example: for a 100 by 20 element, a local point (50, 10) is
            // inside and (-1, 5) is outside.
            var windowsPoint = element.PointFromScreen(point);

            if (new Rect(new Point(0, 0), element.RenderSize).Contains(windowsPoint))
            {
                return true;
            }
            return false;
        }

        private void EditTextBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            // Plain Enter in the edit text box commits the cell. Enter with modifiers falls
            // through, and Shift+Enter is swallowed in OnPreviewKeyDown.
            if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None)
            {
                EntityGrid.CommitEdit();
                e.Handled = true;
            }
        }

        private void OpenDataGridEditCellTextBox()
        {
            EntityGrid.BeginEdit();
        }

        private void BeginEditCurrentCellTextBox()
        {
            EntityGrid.BeginEdit();
        }

        private void SetDataGridFocusFromRow()
        {
            // Focuses the first-column cell of the selected row. Nothing happens when there is no
            // selection or the cell has not been generated.
            var selectedIndex = EntityGrid.SelectedIndex;
            if (selectedIndex < 0)
            {
                return;
            }

            var cell = DataGridUtilities.GetCell(EntityGrid, selectedIndex, 0);
            if (cell != null)
            {
                cell.Focus();
            }
        }

        private void CommitEditCurrentCellTextBox()
        {
            // Called through the dispatcher after the type drop-down closes, so the commit happens
            // once the combo box has settled.
            EntityGrid.CommitEdit();
        }
    }
}
