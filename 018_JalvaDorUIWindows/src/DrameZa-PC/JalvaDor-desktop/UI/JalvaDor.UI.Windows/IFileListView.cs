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
}
