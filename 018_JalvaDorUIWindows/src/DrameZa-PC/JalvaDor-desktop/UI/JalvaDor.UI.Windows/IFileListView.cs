/// <summary>
/// File list view control contract. It is configured with a file-system provider, a UI data
/// provider, hidden-item and read-only flags and a sortable view. It exposes its WPF controls,
/// items, selection, focused item and active item. Callers subscribe to items-changed, selection
/// and navigation events through paired Add/Remove methods. It also hit-tests nodes at a point
/// relative to the control, brackets setup with Begin/EndInitialization and selection changes with
/// Begin/EndSelectionUpdate, reports whether Reset succeeded, and ends a drag with EndDrag.
/// </summary>
internal interface IFileListView
{
    void SetProvider(JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemProvider provider);

    void SetUIDataProvider(JalvaDor.Contracts.Files.FileSystem.UI.IFileSystemUIDataProvider provider);

    void SetShowHiddenItems(bool show);

    void SetReadOnly(bool readOnly);

    void SetSortingModel(ISortableCollectionView view);

    void AddItemsChangedHandler(System.EventHandler handler);

    void RemoveItemsChangedHandler(System.EventHandler handler);

    bool TrySelectItem(int index);

    void AddSelectionHandler(System.Windows.Controls.SelectionChangedEventHandler handler);

    void RemoveSelectionHandler(System.Windows.Controls.SelectionChangedEventHandler handler);

    void RemoveEntry(object item);

    void AddNavigationHandler(System.EventHandler<NavigationEventArgs> handler);

    void RemoveNavigationHandler(System.EventHandler<NavigationEventArgs> handler);

    void GetItemPlacementTarget(out System.Windows.UIElement target, out System.Windows.Controls.Primitives.PlacementMode placement);

    bool IsSelectionEmpty();

    void BeginInitialization();

    void EndInitialization();

    System.Windows.Controls.Control GetControl();

    System.Windows.Controls.ListView ListView { get; }

    System.Windows.Controls.ListBox GetListBox();

    System.Windows.Controls.ItemsControl GetItemsControl();

    System.Windows.Controls.ItemsPresenter GetItemsPresenter();

    System.Windows.Controls.Primitives.Selector PositionComboBox { get; }

    System.Windows.Controls.ItemCollection Items { get; }

    System.Collections.IList SelectedItems { get; }

    System.Collections.IList GetSelectedItems();

    object SelectedItem { get; set; }

    bool HasSelectedItems { get; }

    object FocusedItem { get; set; }

    object ActiveItem { get; }

    void SetActiveItem(object item);

    void SetCurrentLocationAsAncestor(object item);

    void SetItemsSource(System.Collections.IEnumerable items);

    JalvaDor.Contracts.Files.FileSystem.Provider.IFileSystemNode GetItemAt(System.Windows.Point relativePoint);

    bool IsMouseOverItem(System.Windows.Point relativePoint);

    void BeginSelectionUpdate();

    void EndSelectionUpdate();

    bool HasSortableColumns();

    bool Reset();

    void Refresh();

    void EndDrag();
}
