using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.UI.Windows.Presentation.Input;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.Windows.Contracts.UI.Menu;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace App.Connections
{
    internal sealed partial class MetadataEditorWindow : Window, IComponentConnector, IStyleConnector
    {
        private ObservableCollection<MetadataEditorWindow.MetadataEntry> metadataEntries;

        [Import]
        private IMessageBoxService messageBoxService;

        [Import]
        private IContextMenuService contextMenuService;

        private MenuItemCommand deleteMenuCommand = new MenuItemCommand()
        {
            Text       = LocalizedStrings.Get(-1038619107),
            IsEnabled  = true
        };

        private bool isCommittingWithEnter;

        private IDisposable focusRetainer;

        private static char[] headerWhitespace = new char[]
        {
            '\t', '\n', '\v', '\f', '\r', ' '
        };

        private static char[] tokenSeparators = new char[]
        {
            '(', ')', '<', '>', '@', ',', ';', ':', '\\', '"', 
            '\'', '/', '[', ']', '?', '=', '{', '}', ' ', '\t',
            '\r', '\n'
        };

        private string editedName;

        private bool isEditingText;

        private bool isClosing;

        private bool isModified;

        private Action pendingAction;

        private object pendingItem;

        private bool suppressEdit;

        internal DataGrid metadataGrid;

        internal DataGridTemplateColumn valueColumn;

        internal DataGridTemplateColumn nameColumn;

        internal Button okButton;

        internal Button cancelButton;

        private bool _contentLoaded;

        public MetadataEditorWindow(IDictionary<string, string> metadata, string itemName)
        {
            this.Title = string.Format(LocalizedStrings.Get(-1038619121), (object)itemName);
            this.MetadataEntries = new ObservableCollection<MetadataEditorWindow.MetadataEntry>(metadata.Select(MetadataEditorWindow.DelegateCache.EntryConverter ?? (MetadataEditorWindow.DelegateCache.EntryConverter = new Func<KeyValuePair<string, string>, MetadataEditorWindow.MetadataEntry>(MetadataEditorWindow.DelegateCache.Instance.CreateEntry))));
            this.MetadataEntries.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.MetadataEntries_CollectionChanged);
            this.InitializeComponent();
            this.deleteMenuCommand.Executed += new EventHandler<MenuItemCommandExecutedEventArgs>(this.DeleteCommand_Executed);
        }

        public ObservableCollection<MetadataEditorWindow.MetadataEntry> MetadataEntries
        {
            get
            {
                return this.metadataEntries;
            }
            private set
            {
                this.metadataEntries = value;
            }
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!this.isModified)
            {
                this.DialogResult = new bool?(false);
            }
            else
            {
                foreach (MetadataEditorWindow.MetadataEntry entry in this.MetadataEntries)
                {
                    string error;
                    if (!this.ValidateValue(entry.Value, out error))
                    {
                        this.messageBoxService.Show(error, LocalizedStrings.Get(-1038619085), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
                        this.metadataGrid.SelectedItem = entry;
                        DataGridCell dataGridCell = DataGridUtilities.GetCell(this.metadataGrid, this.metadataGrid.Items.IndexOf((object)entry), this.metadataGrid.Columns.IndexOf((DataGridColumn)this.nameColumn));
                        if (dataGridCell != null)
                        {
                            dataGridCell.Focus();
                        }
                        else
                        {
                            this.metadataGrid.Focus();
                        }
                        return;
                    }
                }
                this.DialogResult = new bool?(true);
            }
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = new bool?(false);
        }

        private void CancelCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (!this.isModified)
            {
                this.DialogResult = new bool?(false);
            }
        }

        private void CancelButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (DataGridUtilities.GetIsEditingCurrentCell(this.metadataGrid))
            {
                this.metadataGrid.CancelEdit();
            }
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            this.isCommittingWithEnter = false;
            if (e.Key == System.Windows.Input.Key.Tab)
            {
                if (this.HandleTabNavigation(!((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)))
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Delete && !this.isEditingText)
            {
                if (this.TryDeleteFromKeyboard())
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Return && this.metadataGrid.IsKeyboardFocusWithin)
            {
                if (!DataGridUtilities.GetIsEditingCurrentCell(this.metadataGrid))
                {
                    if (this.metadataGrid.SelectedItem != null && this.IsPlaceholder(this.metadataGrid.SelectedItem) && this.metadataGrid.CurrentColumn == (DataGridColumn)this.nameColumn)
                    {
                        DataGridCell dataGridCell = DataGridUtilities.GetCell(this.metadataGrid, this.metadataGrid.SelectedIndex, this.metadataGrid.Columns.IndexOf((DataGridColumn)this.valueColumn));
                        if (dataGridCell != null)
                        {
                            this.metadataGrid.CurrentColumn = (DataGridColumn)this.valueColumn;
                            dataGridCell.Focus();
                        }
                    }
                    this.metadataGrid.BeginEdit();
                    e.Handled = true;
                    return;
                }
                this.isCommittingWithEnter = true;
                this.metadataGrid.CommitEdit();
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private bool HandleTabNavigation(bool forward)
        {
            if (this.okButton.IsFocused)
            {
                if (forward)
                {
                    this.cancelButton.Focus();
                }
                else
                {
                    this.FocusCurrentValueCell();
                }
                return true;
            }
            if (this.cancelButton.IsFocused)
            {
                if (forward)
                {
                    this.FocusCurrentValueCell();
                }
                else
                {
                    this.okButton.Focus();
                }
                return true;
            }
            if (this.metadataGrid.IsKeyboardFocusWithin)
            {
                if (forward)
                {
                    this.okButton.Focus();
                }
                else
                {
                    this.cancelButton.Focus();
                }
                return true;
            }
            return false;
        }

        private void FocusCurrentValueCell()
        {
            this.metadataGrid.Focus();
            int num = this.metadataGrid.Items.IndexOf(this.metadataGrid.SelectedItem);
            if (num >= 0)
            {
                DataGridUtilities.GetCell(this.metadataGrid, num, this.valueColumn.DisplayIndex)?.Focus();
            }
        }

        private bool ValidateName(string name, string originalName)
        {
            string message;
            if (this.ValidateName(name, originalName, out message))
            {
                return true;
            }
            this.messageBoxService.Show(message, LocalizedStrings.Get(-1038619085), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
            return false;
        }

        private bool ValidateName(string name, string originalName, out string error)
        {
            error = null;
            if (!MetadataEditorWindow.ValidateToken(name, false, out error))
            {
                return false;
            }
            if (name != originalName)
            {
                MetadataEditorWindow.NameMatcher matcher = new MetadataEditorWindow.NameMatcher();
                matcher.CandidateName = name;
                if (this.MetadataEntries.Any(new Func<MetadataEditorWindow.MetadataEntry, bool>(matcher.Matches)))
                {
                    error = LocalizedStrings.Get(-1038619097);
                    return false;
                }
            }
            char c = name[0];
            if (c != '_' && !char.IsLetter(c))
            {
                error = LocalizedStrings.Get(-1038618992);
                return false;
            }
            for (int i = 1; i < name.Length; i++)
            {
                char c2 = name[i];
                if (c2 != '_' && !char.IsLetterOrDigit(c2))
                {
                    error = LocalizedStrings.Get(-1038619309);
                    return false;
                }
            }
            return true;
        }

        private bool ValidateValue(string value)
        {
            string message;
            if (this.ValidateValue(value, out message))
            {
                return true;
            }
            this.messageBoxService.Show(message, LocalizedStrings.Get(-1038619085), MessageBoxUIButton.OK, MessageBoxUIImage.Error);
            return false;
        }

        private bool ValidateValue(string value, out string error)
        {
            return MetadataEditorWindow.ValidateToken(value, true, out error);
        }

        private static bool ContainsNonPrintableAscii(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] < ' ' || text[i] > '~')
                {
                    return true;
                }
            }
            return false;
        }

        private static bool ValidateToken(string text, bool isValue, out string error)
        {
            error = null;
            if (string.IsNullOrEmpty(text))
            {
                error = LocalizedStrings.Get(-1038619379) + (isValue ? LocalizedStrings.Get(-1038619337) : LocalizedStrings.Get(-1038619390)) + LocalizedStrings.Get(-1038619349);
                return false;
            }
            if (!isValue)
            {
                if (text.IndexOfAny(MetadataEditorWindow.tokenSeparators) != -1)
                {
                    error = LocalizedStrings.Get(-1038619181);
                    return false;
                }
                if (MetadataEditorWindow.ContainsNonPrintableAscii(text))
                {
                    error = LocalizedStrings.Get(-1038619168);
                    return false;
                }
                return true;
            }
            else
            {
                text = text.Trim(MetadataEditorWindow.headerWhitespace);
                int state = 0;
                for (int i = 0; i < text.Length; i++)
                {
                    char c = (char)(255 & text[i]);
                    switch (state)
                    {
                    case 0:
                        if (c == '\n')
                        {
                            state = 2;
                        }
                        else if (c == '\r')
                        {
                            state = 1;
                        }
                        else if (c == '\u007f' || (c < ' ' && c != '\t'))
                        {
                            error = LocalizedStrings.Get(-1038619217);
                            return false;
                        }
                        break;
                    case 1:
                        if (c != '\n')
                        {
                            error = LocalizedStrings.Get(-1038619521);
                            return false;
                        }
                        state = 2;
                        break;
                    case 2:
                        if (c != ' ' && c != '\t')
                        {
                            error = LocalizedStrings.Get(-1038619521);
                            return false;
                        }
                        state = 0;
                        break;
                    }
                }
                if (state != 0)
                {
                    error = LocalizedStrings.Get(-1038619521);
                    return false;
                }
                return true;
            }
        }

        private void MetadataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.pendingAction != null)
            {
                Action action = this.pendingAction;
                this.pendingAction = null;
                this.Dispatcher.BeginInvoke((Delegate)action, new object[0]);
                e.Handled = true;
                return;
            }
        }

        private bool IsPlaceholder(object item)
        {
            return LocalizedStrings.Get(-1038619630).Equals(item.ToString(), StringComparison.Ordinal);
        }

        private void MetadataGrid_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataGridRow dataGridRow = this.GetRowFromPoint(e.GetPosition((IInputElement)this.metadataGrid));
            if (dataGridRow == null)
            {
                return;
            }
            int num = this.metadataGrid.ItemContainerGenerator.IndexFromContainer((DependencyObject)dataGridRow);
            if (num < 0)
            {
                return;
            }
            if (!dataGridRow.IsSelected)
            {
                this.metadataGrid.SelectedIndex = num;
            }
        }

        private void MetadataGrid_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((System.Windows.Input.Keyboard.Modifiers & (System.Windows.Input.ModifierKeys.Control | System.Windows.Input.ModifierKeys.Shift)) != System.Windows.Input.ModifierKeys.None)
            {
                return;
            }
            DataGridRow dataGridRow = this.GetRowFromPoint(e.GetPosition((IInputElement)this.metadataGrid));
            if (dataGridRow == null)
            {
                if (DataGridUtilities.GetIsEditingCurrentCell(this.metadataGrid))
                {
                    this.metadataGrid.CommitEdit();
                    e.Handled = true;
                }
                return;
            }
            if (this.IsPlaceholder(dataGridRow.Item) && !DataGridUtilities.GetIsEditingCurrentCell(this.metadataGrid))
            {
                if (DataGridUtilities.GetCellFromPoint(this.metadataGrid, e.GetPosition((IInputElement)this.metadataGrid))?.Column == (DataGridColumn)this.nameColumn)
                {
                    if (dataGridRow.IsSelected)
                    {
                        e.Handled = true;
                    }
                    return;
                }
                this.metadataGrid.CurrentItem = dataGridRow.Item;
                this.Dispatcher.BeginInvoke((Delegate)new Action(this.BeginEditNewRow), new object[0]);
                return;
            }
            else if (dataGridRow.IsSelected && !DataGridUtilities.GetIsEditingCurrentCell(this.metadataGrid))
            {
                DataGridCell cellFromPoint = DataGridUtilities.GetCellFromPoint(this.metadataGrid, e.GetPosition((IInputElement)this.metadataGrid));
                if (cellFromPoint != null)
                {
                    this.metadataGrid.CurrentItem = dataGridRow.Item;
                    this.metadataGrid.CurrentColumn = cellFromPoint.Column;
                    this.Dispatcher.BeginInvoke((Delegate)new Action(this.BeginEditCurrentCell), new object[0]);
                }
            }
        }

        private void MetadataGrid_PreviewMouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataGridCell cellFromPoint = DataGridUtilities.GetCellFromPoint(this.metadataGrid, e.GetPosition((IInputElement)this.metadataGrid));
            if (cellFromPoint == null)
            {
                return;
            }
            DataGridRow row = DataGridUtilities.GetRow(cellFromPoint);
            if (row == null)
            {
                return;
            }
            int num = this.metadataGrid.ItemContainerGenerator.IndexFromContainer((DependencyObject)row);
            if (num < 0)
            {
                return;
            }
            object obj = this.metadataGrid.Items[num];
            if (this.metadataGrid.CurrentItem == null || !this.metadataGrid.SelectedItems.Contains(this.metadataGrid.CurrentItem))
            {
                this.metadataGrid.CurrentItem = obj;
            }
            this.ShowContextMenu();
        }

        private DataGridRow GetRowFromPoint(Point point)
        {
            DataGridCell cellFromPoint = DataGridUtilities.GetCellFromPoint(this.metadataGrid, point);
            if (cellFromPoint == null)
            {
                return null;
            }
            return DataGridUtilities.GetRow(cellFromPoint);
        }

        private void ShowContextMenu()
        {
            MetadataEditorWindow.MetadataEntry entry = this.metadataGrid.SelectedItem as MetadataEditorWindow.MetadataEntry;
            if (entry == null)
            {
                return;
            }
            MenuItemGroup[] array = new MenuItemGroup[]
            {
                new MenuItemGroup
                {
                    ItemCommands = new MenuItemCommand[]
                    {
                        this.deleteMenuCommand
                    }
                }
            };
            ContextMenu contextMenu = this.contextMenuService.MakeContextMenu(array, (object)entry);
            contextMenu.PlacementTarget = (UIElement)this;
            contextMenu.Closed += new RoutedEventHandler(this.ContextMenu_Closed);
            contextMenu.IsOpen = true;
            if (contextMenu.IsOpen)
            {
                IDisposable disposable = this.focusRetainer;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
                this.focusRetainer = FocusRetainer.RetainFocus((DependencyObject)this.metadataGrid);
            }
        }

        private void ContextMenu_Closed(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ContextMenu)sender).Closed -= new System.Windows.RoutedEventHandler(this.ContextMenu_Closed);
            IDisposable disposable = this.focusRetainer;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            this.focusRetainer = null;
        }

        private bool TryDeleteFromKeyboard()
        {
            return this.metadataGrid.IsKeyboardFocusWithin && this.DeleteSelectedEntries();
        }

        private void DeleteCommand_Executed(object sender, MenuItemCommandExecutedEventArgs e)
        {
            this.DeleteSelectedEntries();
        }

        private bool DeleteSelectedEntries()
        {
            if (this.metadataGrid.SelectedItems.Count == 0)
            {
                return false;
            }
            int nextIndex     = -1;
            int selectedIndex = this.metadataGrid.SelectedIndex;
            if (selectedIndex >= 0 && this.metadataGrid.Items.Count > this.metadataGrid.SelectedItems.Count)
            {
                for (var i = selectedIndex + 1; i < this.metadataGrid.Items.Count; i++)
                {
                    if (!this.metadataGrid.SelectedItems.Contains(this.metadataGrid.Items[i]))
                    {
                        nextIndex = i;
                        break;
                    }
                }
                if (nextIndex < 0)
                {
                    for (var i = selectedIndex - 1; i >= 0; i--)
                    {
                        if (!this.metadataGrid.SelectedItems.Contains(this.metadataGrid.Items[i]))
                        {
                            nextIndex = i;
                            break;
                        }
                    }
                }
            }
            bool removed = false;
            object nextItem = nextIndex >= 0 ? this.metadataGrid.Items[nextIndex] : null;
            this.metadataGrid.BeginInit();
            foreach (MetadataEditorWindow.MetadataEntry entry in this.metadataGrid.SelectedItems.OfType<MetadataEditorWindow.MetadataEntry>().ToArray())
            {
                this.MetadataEntries.Remove(entry);
                removed = true;
            }
            this.metadataGrid.EndInit();
            if (!removed)
            {
                return false;
            }
            if (nextItem != null)
            {
                this.metadataGrid.SelectedItem = nextItem;
            }
            this.Dispatcher.BeginInvoke((Delegate)new Action(this.FocusSelectedRow), new object[0]);
            return true;
        }

        private void TextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Delegate)(MetadataEditorWindow.DelegateCache.ObjectAction ?? (MetadataEditorWindow.DelegateCache.ObjectAction = new Action<object>(MetadataEditorWindow.DelegateCache.Instance.OnTextBoxFocused))), new object[]
            {
                sender
            });
        }

        private void MetadataEntries_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.isModified = true;
        }

        private T GetCellChild<T>(DataGridRow row, int columnIndex) where T : class
        {
            MetadataEditorWindow.MetadataEntry entry = row.DataContext as MetadataEditorWindow.MetadataEntry;
            int num = this.metadataGrid.Items.IndexOf((object)entry);
            return VisualTreeUtilities.GetVisualChild<T>((DependencyObject)DataGridUtilities.GetCell(this.metadataGrid, num, columnIndex));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.isClosing = true;
        }

        private void MetadataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this.pendingAction != null)
            {
                Action action = this.pendingAction;
                this.pendingAction = null;
                this.pendingItem = this.metadataGrid.CurrentItem;
                this.Dispatcher.BeginInvoke((Delegate)action, new object[0]);
                return;
            }
        }

        private void OnEntryChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isModified = true;
        }

        private void EditValueButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MetadataEditorWindow.MetadataEntry entry = ((FrameworkElement)sender).DataContext as MetadataEditorWindow.MetadataEntry;
            ValueEditorWindow editor = new ValueEditorWindow();
            editor.SetText(entry.Value);
            editor.Owner = this;
            if (editor.ShowDialog() != true)
            {
                return;
            }
            entry.Value = editor.GetText();
            if (DataGridUtilities.GetIsEditingCurrentCell(this.metadataGrid))
            {
                this.metadataGrid.CommitEdit();
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri(LocalizedStrings.Get(-1038619593), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
                ((MetadataEditorWindow)target).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
                return;
            case 2:
                ((System.Windows.Input.CommandBinding)target).Executed += new System.Windows.Input.ExecutedRoutedEventHandler(this.CancelCommand_Executed);
                return;
            case 3:
                this.metadataGrid = (DataGrid)target;
                this.metadataGrid.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.MetadataGrid_SelectionChanged);
                this.metadataGrid.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.MetadataGrid_PreviewMouseLeftButtonDown);
                this.metadataGrid.PreviewMouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.MetadataGrid_PreviewMouseRightButtonDown);
                this.metadataGrid.PreviewMouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.MetadataGrid_PreviewMouseRightButtonUp);
                this.metadataGrid.CellEditEnding += new EventHandler<DataGridCellEditEndingEventArgs>(this.MetadataGrid_CellEditEnding);
                this.metadataGrid.BeginningEdit += new EventHandler<DataGridBeginningEditEventArgs>(this.MetadataGrid_BeginningEdit);
                this.metadataGrid.CurrentCellChanged += new EventHandler<EventArgs>(this.MetadataGrid_CurrentCellChanged);
                return;
            case 4:
                this.valueColumn = (DataGridTemplateColumn)target;
                return;
            case 6:
                this.nameColumn = (DataGridTemplateColumn)target;
                return;
            case 9:
                this.okButton = (Button)target;
                this.okButton.Click += new System.Windows.RoutedEventHandler(this.OkButton_Click);
                return;
            case 10:
                this.cancelButton = (Button)target;
                this.cancelButton.Click += new System.Windows.RoutedEventHandler(this.CancelButton_Click);
                this.cancelButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.CancelButton_PreviewMouseLeftButtonDown);
                return;
            default:
                this._contentLoaded = true;
                return;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 5:
                ((TextBox)target).GotFocus += new System.Windows.RoutedEventHandler(this.TextBox_GotFocus);
                return;
            case 7:
                ((TextBox)target).GotFocus += new System.Windows.RoutedEventHandler(this.TextBox_GotFocus);
                return;
            case 8:
                ((Button)target).Click += new System.Windows.RoutedEventHandler(this.EditValueButton_Click);
                return;
            default:
                return;
            }
        }

        private void BeginEditNewRow()
        {
            this.metadataGrid.BeginEdit();
        }

        private void BeginEditCurrentCell()
        {
            this.metadataGrid.BeginEdit();
        }

        private void FocusSelectedRow()
        {
            int selectedIndex = this.metadataGrid.SelectedIndex;
            if (selectedIndex < 0)
            {
                return;
            }
            DataGridCell cell = DataGridUtilities.GetCell(this.metadataGrid, selectedIndex, 0);
            if (cell != null)
            {
                cell.Focus();
            }
        }

        private void CancelGridEdit()
        {
            this.metadataGrid.CancelEdit();
        }

        private void CancelEditAndRestoreSelection()
        {
            this.metadataGrid.CancelEdit();
            if (this.pendingItem != null && this.pendingItem is MetadataEditorWindow.MetadataEntry)
            {
                int num = this.MetadataEntries.IndexOf((MetadataEditorWindow.MetadataEntry)this.pendingItem);
                if (num != -1)
                {
                    this.metadataGrid.SelectedIndex = num;
                }
            }
        }

        [Serializable]
        private sealed partial class DelegateCache
        {
            public static readonly MetadataEditorWindow.DelegateCache Instance;
            public static Func<KeyValuePair<string, string>, MetadataEditorWindow.MetadataEntry> EntryConverter;
            public static Action<object> ObjectAction;

            static DelegateCache()
            {
                MetadataEditorWindow.DelegateCache.Instance = new MetadataEditorWindow.DelegateCache();
            }

            public DelegateCache()
            {
            }
        }

        private sealed partial class NameMatcher
        {
            public string CandidateName;

            public NameMatcher()
            {
            }
        }

        private sealed class TextEditContext
        {
            public TextBox editor;

            public MetadataEditorWindow owner;

            public TextEditContext()
            {
            }
        }

        private sealed class RowCellContext
        {
            public MetadataEditorWindow.MetadataEntry entry;

            public DataGridColumn column;

            public MetadataEditorWindow.TextEditContext context;

            public RowCellContext()
            {
            }
        }

        private sealed class ColumnCellContext
        {
            public DataGridColumn column;

            public MetadataEditorWindow.MetadataEntry entry;

            public MetadataEditorWindow.TextEditContext context;

            public ColumnCellContext()
            {
            }
        }

        public sealed class MetadataEntry
        {
            private string name;

            private string value;

            public MetadataEntry()
            {
                this.name = string.Empty;
                this.value = string.Empty;
            }

            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public string Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                }
            }
        }
    }
}
