// The details view of FileSystemView (FileSystemViewMode.Details): the listed nodes in rows with name, date and size.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace Dialogs
{
    internal sealed partial class DetailsView : UserControl, IFileListView
    {
        private IFileSystemProvider provider;
        private IFileSystemUIDataProvider uiDataProvider;
        private bool isPanelActive;
        private bool isReadOnly;
        private object activeItem;

        public DetailsView()
        {
            InitializeComponent();
            AddHandler(UIElement.GotFocusEvent, new RoutedEventHandler(OnItemGotFocus));
            FileList.PreviewMouseLeftButtonDown += OnFileListPreviewMouseLeftButtonDown;
        }

        private event EventHandler ActiveItemChanged;
        private event SelectionChangedEventHandler SelectionChanged;
        private event EventHandler<NavigationEventArgs> MouseSelectionStarting;

        /// <summary>As the icons view (FileListControl): asks before a click on an item changes the selection; a cancelled click keeps it.</summary>
        private void OnFileListPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var container = ItemAt(e.GetPosition(FileList));
            var handler = MouseSelectionStarting;
            if (container == null || handler == null)
                return;
            var args = new NavigationEventArgs(container.DataContext as IFileSystemNode);
            handler(this, args);
            if (args.Cancel)
                e.Handled = true;
        }

        private void OnFileListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        private void OnItemGotFocus(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as ListViewItem;
            if (item == null)
                return;
            activeItem = item.DataContext;
            ActiveItemChanged?.Invoke(this, EventArgs.Empty);
        }

        private ListViewItem ContainerFromItem(object item)
        {
            if (item == null)
                return null;
            var container = (ListViewItem)FileList.ItemContainerGenerator.ContainerFromItem(item);
            if (container == null)
            {
                FileList.ScrollIntoView(item);
                FileList.UpdateLayout();
                container = (ListViewItem)FileList.ItemContainerGenerator.ContainerFromItem(item);
            }
            return container;
        }

        private ListViewItem ItemAt(Point relativePoint)
        {
            var element = FileList.InputHitTest(relativePoint) as DependencyObject;
            while (element != null && !(element is ListViewItem) && element != FileList)
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return element as ListViewItem;
        }

        public void SetProvider(IFileSystemProvider value) { provider = value; }
        public void SetUIDataProvider(IFileSystemUIDataProvider value) { uiDataProvider = value; }
        public void SetShowHiddenItems(bool show) { isPanelActive = show; }
        public void SetReadOnly(bool readOnly) { isReadOnly = readOnly; }
        public void SetSortingModel(ISortableCollectionView view) { FileList.ItemsSource = view; }
        public void SetItemsSource(IEnumerable items) { FileList.ItemsSource = items; }
        public void AddItemsChangedHandler(EventHandler handler) { ActiveItemChanged += handler; }
        public void RemoveItemsChangedHandler(EventHandler handler) { ActiveItemChanged -= handler; }
        public void AddSelectionHandler(SelectionChangedEventHandler handler) { SelectionChanged += handler; }
        public void RemoveSelectionHandler(SelectionChangedEventHandler handler) { SelectionChanged -= handler; }
        public void AddNavigationHandler(EventHandler<NavigationEventArgs> handler) { MouseSelectionStarting += handler; }
        public void RemoveNavigationHandler(EventHandler<NavigationEventArgs> handler) { MouseSelectionStarting -= handler; }
        public void RemoveEntry(object item) { FileList.SelectedItems.Remove(item); }
        public bool IsSelectionEmpty() { return FileList.SelectedItems.Count == 0; }
        public void BeginInitialization() { FileList.BeginInit(); }
        public void EndInitialization() { FileList.EndInit(); }

        public bool TrySelectItem(int index)
        {
            if (index < 0 || index >= FileList.Items.Count)
                return false;
            var container = ContainerFromItem(FileList.Items[index]);
            if (container != null && !container.IsFocused)
                container.Focus();
            return true;
        }

        public void GetItemPlacementTarget(out UIElement target, out PlacementMode placement)
        {
            placement = PlacementMode.Bottom;
            target = FileList.SelectedItems.Count > 0
                ? FileList.ItemContainerGenerator.ContainerFromItem(FileList.SelectedItems[FileList.SelectedItems.Count - 1]) as UIElement
                : null;
        }

        public Control GetControl() { return FileList; }
        public System.Windows.Controls.ListView ListView { get { return FileList; } }
        public ListBox GetListBox() { return FileList; }
        public ItemsControl GetItemsControl() { return FileList; }
        public ItemsPresenter GetItemsPresenter() { return VisualTreeUtilities.GetVisualChild<ItemsPresenter>(FileList); }
        public Selector PositionComboBox { get { return FileList; } }
        public ItemCollection Items { get { return FileList.Items; } }
        public IList SelectedItems { get { return FileList.SelectedItems; } }
        public IList GetSelectedItems() { return FileList.SelectedItems; }
        public object SelectedItem { get { return FileList.SelectedItem; } set { FileList.SelectedItem = value; } }
        public bool HasSelectedItems { get { return FileList.SelectedItems.Count > 0; } }

        public object FocusedItem
        {
            get
            {
                var focused = Keyboard.FocusedElement as ListViewItem;
                return focused != null && VisualTreeUtilities.IsAncestorOfEx(FileList, focused) ? focused.DataContext : null;
            }
            set
            {
                var container = ContainerFromItem(value);
                if (container != null && isPanelActive)
                    container.Focus();
            }
        }

        public object ActiveItem { get { return FocusedItem ?? activeItem; } }
        public void SetActiveItem(object item) { FocusedItem = item; }
        public void SetCurrentLocationAsAncestor(object item) { FileList.ScrollIntoView(item); FocusedItem = item; }

        public IFileSystemNode GetItemAt(Point relativePoint)
        {
            var container = ItemAt(relativePoint);
            return container != null ? container.DataContext as IFileSystemNode : null;
        }

        public bool IsMouseOverItem(Point relativePoint)
        {
            var element = FileList.InputHitTest(relativePoint) as DependencyObject;
            return element != null && VisualTreeUtilities.GetVisualParent<ItemsPresenter>(element, true) != null;
        }

        public void BeginSelectionUpdate() { FileList.BeginUpdateSelectedItems(); }
        public void EndSelectionUpdate() { FileList.EndUpdateSelectedItems(); }
        public bool HasSortableColumns() { return true; }
        public bool Reset() { return true; }
        public void Refresh() { }
        public void EndDrag() { FileList.ReleaseMouseCapture(); }
    }
}
