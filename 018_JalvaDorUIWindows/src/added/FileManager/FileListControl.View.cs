// The IFileListView members FileSystemView calls, over the first commit's FileListControl (icons view).
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.UI.Windows.Presentation.Utilities;

namespace Dialogs
{
    partial class FileListControl
    {
        void IFileListView.SetProvider(IFileSystemProvider provider) { Provider = provider; }
        void IFileListView.SetUIDataProvider(IFileSystemUIDataProvider provider) { UIDataProvider = provider; }
        void IFileListView.SetShowHiddenItems(bool show) { ShowHiddenItems = show; }
        void IFileListView.SetReadOnly(bool readOnly) { IsReadOnly = readOnly; }
        void IFileListView.SetSortingModel(ISortableCollectionView view) { NodeCollection = view; }
        void IFileListView.SetItemsSource(IEnumerable items) { NodeCollection = items as ISortableCollectionView; }
        void IFileListView.AddItemsChangedHandler(EventHandler handler) { ActiveItemChanged += handler; }
        void IFileListView.RemoveItemsChangedHandler(EventHandler handler) { ActiveItemChanged -= handler; }
        void IFileListView.AddSelectionHandler(SelectionChangedEventHandler handler) { SelectionChanged += handler; }
        void IFileListView.RemoveSelectionHandler(SelectionChangedEventHandler handler) { SelectionChanged -= handler; }
        void IFileListView.AddNavigationHandler(EventHandler<NavigationEventArgs> handler) { MouseSelectionStarting += handler; }
        void IFileListView.RemoveNavigationHandler(EventHandler<NavigationEventArgs> handler) { MouseSelectionStarting -= handler; }
        bool IFileListView.TrySelectItem(int index) { return TryFocusIndex(index); }
        void IFileListView.RemoveEntry(object item) { SelectedItems.Remove(item); }
        void IFileListView.GetItemPlacementTarget(out UIElement target, out PlacementMode placement) { GetPlacementTarget(out target, out placement); }
        bool IFileListView.IsSelectionEmpty() { return SelectedItems.Count == 0; }
        Control IFileListView.GetControl() { return FileList; }
        System.Windows.Controls.ListView IFileListView.ListView { get { return FileList; } }
        ListBox IFileListView.GetListBox() { return FileList; }
        ItemsControl IFileListView.GetItemsControl() { return FileList; }
        ItemsPresenter IFileListView.GetItemsPresenter() { return ItemsHost; }
        Selector IFileListView.PositionComboBox { get { return FileList; } }
        ItemCollection IFileListView.Items { get { return FileList.Items; } }
        IList IFileListView.GetSelectedItems() { return SelectedItems; }
        object IFileListView.SelectedItem { get { return FileList.SelectedItem; } set { FileList.SelectedItem = value; } }
        bool IFileListView.HasSelectedItems { get { return SelectedItems.Count > 0; } }
        object IFileListView.ActiveItem { get { return FocusedItem ?? lastFocusedItem; } }
        void IFileListView.SetActiveItem(object item) { FocusedItem = item; }
        void IFileListView.SetCurrentLocationAsAncestor(object item) { ScrollItemIntoView(item); FocusedItem = item; }
        IFileSystemNode IFileListView.GetItemAt(Point relativePoint) { return GetNodeAt(relativePoint); }
        bool IFileListView.IsMouseOverItem(Point relativePoint) { return IsPointOverItems(relativePoint); }
        bool IFileListView.HasSortableColumns() { return false; }
        bool IFileListView.Reset() { return false; }
        void IFileListView.EndDrag() { FileList.ReleaseMouseCapture(); }
    }
}

namespace Dialogs
{
    /// <summary>Whether a node carries an annotation, as the visibility of the part of a tooltip that shows it.</summary>
    internal static class NodeAccessChecker
    {
        public static System.Windows.Visibility GetVisibility(IFileSystemNode node, string annotationName)
        {
            return node != null && node.Annotations != null && node.Annotations.ContainsKey(annotationName)
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;
        }
    }

    /// <summary>The data context of a list item's tooltip: the node and whether its full name is shown.</summary>
    internal sealed class NodeVisibilityContext<TNode, TVisibility>
    {
        public NodeVisibilityContext(TNode node, TVisibility visibility)
        {
            Node = node;
            Visibility = visibility;
        }

        public TNode Node { get; private set; }

        public TVisibility Visibility { get; private set; }
    }
}
