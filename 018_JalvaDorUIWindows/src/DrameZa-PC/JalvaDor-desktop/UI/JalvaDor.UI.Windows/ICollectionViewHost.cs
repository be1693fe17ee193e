/// <summary>
/// Host that attaches an ICollectionView and exposes content and selection change events through
/// paired add/remove methods. It also selects by index, refreshes, resets, removes items and
/// reports a popup placement target.
/// </summary>
internal interface ICollectionViewHost
{
    void AttachCollectionView(System.ComponentModel.ICollectionView view);

    void AddContentChangedHandler(System.EventHandler handler);

    void RemoveContentChangedHandler(System.EventHandler handler);

    bool TrySelectIndex(int index);

    void AddSelectionChangedHandler(System.Windows.Controls.SelectionChangedEventHandler handler);

    void RemoveSelectionChangedHandler(System.Windows.Controls.SelectionChangedEventHandler handler);

    void RefreshView();

    void RemoveItem(object item);

    void ResetView();

    void GetPlacementTarget(out System.Windows.UIElement target, out System.Windows.Controls.Primitives.PlacementMode placement);
}
