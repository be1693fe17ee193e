using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.KeyGesture;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.UI.Windows.Presentation.Controls;
using JalvaDor.UI.Windows.Tables;

namespace Dialogs
{
    /// <summary>
    /// Interaction logic for UserInformationBrowseControl.xaml
    /// </summary>
    internal sealed partial class TableBrowserView : ShellPageBase, IMenuFilterState, IDataGridHost, INotifyPropertyChanged
    {
        [Import]
        private IShellService shellService;
        private ObservableItems<TextHolder> items;
        private bool headerInitialized;
        private event EventHandler<string> itemDoubleClicked;
        private event EventHandler<string> itemSelected;
        private event EventHandler<string[]> viewLogRequested;
        private event EventHandler resetRequested;
        private ITablesContextInfoProvider contextInfoProvider;
        private MenuItemCommand viewLogCommand;
        private MenuItemGroup[] singleSelectionMenuGroups;
        private MenuItemGroup[] multiSelectionMenuGroups;
        private MenuItemGroup[] noSelectionMenuGroups;
        private readonly TimeSpan filterDelay = TimeSpan.FromMilliseconds(250);
        private bool emptyTextInitialized;
        private DeferredAction filterAction;
        private string filter;
        private bool userInformationMode;

        public TableBrowserView()
        {
            InitializeComponent();

            Items = new ObservableItems<TextHolder>();

            Loaded += OnLoaded;

        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            CollectionViewSource source = FindResource("LogTableSource") as CollectionViewSource;

            if (source != null)
            {
                ListCollectionView view = source.View as ListCollectionView;

                if (view != null && view.CustomSort == null)
                {
                    view.CustomSort = new ItemNameComparer();
                }
            }
        }

        public ObservableItems<TextHolder> Items
        {
            get { return items; }
            private set
            {
                if (value == null || value == items)
                {
                    return;
                }

                if (items != null)
                {
                    items.CollectionChanged -= OnItemsCollectionChanged;
                }

                items = value;

                if (items != null)
                {
                    items.CollectionChanged += OnItemsCollectionChanged;
                }
            }
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateEmptyState();
            shellService.RaiseIdle();
        }

        private void UpdateEmptyState()
        {
            InitializeHeader();

            if (items.Count > 0)
            {
                emptyPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                InitializeEmptyText();
                emptyPanel.Visibility = Visibility.Visible;
            }
        }

        public void ClearItems()
        {
            Items.Clear();
        }

        private void InitializeHeader()
        {
            if (headerInitialized)
            {
                return;
            }

            headerInitialized = true;

            nameColumn.Header = ContextInfoProvider.GetNamespaceTerm(TermCompositionFlags.None);
        }
        public void AddItemDoubleClickListener(EventHandler<string> handler)
        {
            itemDoubleClicked += handler;
        }

        public void RemoveItemDoubleClickListener(EventHandler<string> handler)
        {
            itemDoubleClicked -= handler;
        }

        public void AddItemSelectedListener(EventHandler<string> handler)
        {
            itemSelected += handler;
        }

        public void RemoveItemSelectedListener(EventHandler<string> handler)
        {
            itemSelected -= handler;
        }

        public void AddItemDoubleClickListener(EventHandler<string[]> handler)
        {
            viewLogRequested += handler;
        }

        public void RemoveItemDoubleClickListener(EventHandler<string[]> handler)
        {
            viewLogRequested -= handler;
        }

        public void AddItemDoubleClickListener(EventHandler handler)
        {
            resetRequested += handler;
        }

        public void RemoveItemDoubleClickListener(EventHandler handler)
        {
            resetRequested -= handler;
        }

        public ITablesContextInfoProvider ContextInfoProvider
        {
            get { return contextInfoProvider; }
            set { contextInfoProvider = value; }
        }

        private void OnResetLinkClick(object sender, RoutedEventArgs e)
        {
            RaiseResetRequested();
        }

        private void OnDataGridPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            Point position = e.GetPosition(dataGrid);
            TextHolder item = GetItemAt(position);

            if (item != null)
            {
                RaiseItemDoubleClicked(item.GetText());
            }
        }

        private void RaiseItemDoubleClicked(string name)
        {
            itemDoubleClicked?.Invoke(this, name);
        }

        private void RaiseItemSelected(string name)
        {
            itemSelected?.Invoke(this, name);
        }

        private void RaiseResetRequested()
        {
            resetRequested?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseViewLogRequested(string[] names)
        {
            viewLogRequested?.Invoke(this, names);
        }
        public TextHolder GetItemAt(Point point)
        {
            return HitTestForDataGridRow(point) as TextHolder;
        }
        public MenuItemGroup[] GetMenuGroups()
        {
            if (dataGrid.SelectedItems != null && dataGrid.SelectedItems.Count > 0)
            {
                if (dataGrid.SelectedItems.Count == 1)
                {
                    return singleSelectionMenuGroups;
                }

                return multiSelectionMenuGroups;
            }

            return noSelectionMenuGroups;
        }

        private void BuildMenus()
        {
            viewLogCommand = new MenuItemCommand
            {
                Text = "View Log",
                KeyGesture = new KeyGestureInfo
                {
                    Key = "V",
                },
                AlternativeKeyGestures = new[]
				{
					new KeyGestureInfo
					{
						Key = "V",
						Modifiers = "Shift",
					},
				}
            };
            viewLogCommand.Executed += OnViewLogExecuted;

            var viewDetailsCommand = new MenuItemCommand
            {
                Text = "View Details",
                KeyGesture = new KeyGestureInfo
                {
                    Key = "D",
                },
                IsDefault = true,
            };
            viewDetailsCommand.Executed += OnViewDetailsExecuted;

            var editAdditionalInfoCommand = new MenuItemCommand
            {
                Text = "Edit Additional Info",
                KeyGesture = new KeyGestureInfo
                {
                    Key = "D",
                    Modifiers = "Shift",
                },
            };
            editAdditionalInfoCommand.Executed += OnEditAdditionalInfoExecuted;

            var copyCellCommand = new MenuItemCommand
            {
                Text = "Copy Cell",
                KeyGesture = new KeyGestureInfo
                {
                    Key = "Insert",
                    Modifiers = "Control",
                },
            };
            copyCellCommand.Executed += OnCopyCellExecuted;

            singleSelectionMenuGroups = new[]
			{
				new MenuItemGroup
				{
					ItemCommands = new[] { viewDetailsCommand, editAdditionalInfoCommand },
					Priority = 10,
				},
				new MenuItemGroup
				{
					ItemCommands = new[] { copyCellCommand },
					Priority = 10,
				},
				new MenuItemGroup
				{
					ItemCommands = new[] { viewLogCommand },
					Priority = 10,
				},
			};
            multiSelectionMenuGroups = new[]
			{
				new MenuItemGroup
				{
					ItemCommands = new[] { copyCellCommand },
					Priority = 10,
				},
				new MenuItemGroup
				{
					ItemCommands = new[] { viewLogCommand },
					Priority = 10,
				},
			};
            noSelectionMenuGroups = new[]
			{
				new MenuItemGroup
				{
					ItemCommands = new[] { copyCellCommand },
					Priority = 10,
				},
			};
        }

        private void OnViewLogExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            if (dataGrid.SelectedItems.Count == 0)
            {
                return;
            }

            RaiseViewLogRequested(dataGrid.SelectedItems.Cast<TextHolder>().Select(item => item.GetText()).ToArray());
        }

        private void OnViewDetailsExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            if (dataGrid.SelectedItems == null || dataGrid.SelectedItems.Count != 1)
            {
                return;
            }

            RaiseItemDoubleClicked(((TextHolder)dataGrid.SelectedItems[0]).GetText());
        }

        private void OnEditAdditionalInfoExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            if (dataGrid.SelectedItems == null || dataGrid.SelectedItems.Count != 1)
            {
                return;
            }

            RaiseItemSelected(((TextHolder)dataGrid.SelectedItems[0]).GetText());
        }

        private void OnCopyCellExecuted(object sender, MenuItemCommandExecutedEventArgs e)
        {
            RaiseResetRequested();
        }

        private void InitializeEmptyText()
        {
            if (emptyTextInitialized)
            {
                return;
            }

            emptyTextInitialized = true;

            string pluralTerm = ContextInfoProvider.GetNamespaceTerm(TermCompositionFlags.Plural);
            headerText.Text = String.Format("No additional {0}s exist.", pluralTerm.ToLower());

            string term = ContextInfoProvider.GetNamespaceTerm(TermCompositionFlags.None);
            descriptionRun.Text = String.Format("Add additional {0} data by pressing Shift + Enter while \nbrowsing the {0} structure.", term.ToLower());
        }
        public override void OnInitializedBuildMenus()
        {
            base.OnInitializedBuildMenus();

            BuildMenus();
        }

        Selector IDataGridHost.GetSelector()
        {
            return dataGrid;
        }

        private void RefreshView()
        {
            // rebuild entire grid
            ICollectionView view = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource);
            view.Refresh();

            RaisePropertyChanged("HEADERS");
        }

        private void OnFilter(object sender, FilterEventArgs e)
        {
            TextHolder item = e.Item as TextHolder;

            if (item != null)
            {
                if (Filter != null && CultureInfo.InvariantCulture.CompareInfo.IndexOf(item.GetText(), Filter, CompareOptions.IgnoreCase) < 0)
                {
                    e.Accepted = false;
                }
                else
                {
                    e.Accepted = true;
                }
            }
        }

        public string Filter
        {
            get { return filter; }
            set
            {
                if (filter == value)
                {
                    return;
                }

                filter = value;

                if (filterAction == null)
                {
                    filterAction = DeferredAction.Create(() => RefreshView());
                }

                filterAction.Defer(filterDelay);
            }
        }

        public bool UserInformationMode
        {
            get { return userInformationMode; }
            set
            {
                if (userInformationMode == value)
                {
                    return;
                }

                userInformationMode = value;

                if (value)
                {
                    userInformationBorder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    userInformationBorder.Visibility = Visibility.Visible;
                }
            }
        }

        public bool HasFilter
        {
            get { return Filter != null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                if (Keyboard.Modifiers == ModifierKeys.None || Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    e.Handled = true;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        #region general members

        public override JalvaDor.UI.Windows.Presentation.Controls.DataGrid DataGridControl
        {
            get { return dataGrid; }
        }

        protected override DataGridColumn GetNameColumn()
        {
            return nameColumn;
        }

        protected override object GetItemName(object item)
        {
            TextHolder holder = item as TextHolder;

            if (holder == null)
            {
                return null;
            }

            return holder.GetText();
        }

        protected override bool AreItemsEqual(object first, object second)
        {
            return CaseInsensitiveComparer.Instance.Equals(first, second);
        }

        #endregion
    }
}
