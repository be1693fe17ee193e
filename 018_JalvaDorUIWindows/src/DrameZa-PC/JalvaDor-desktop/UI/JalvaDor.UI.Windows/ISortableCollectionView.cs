/// <summary>
/// Collection view whose sort criteria is a ColumnSelection, with add and remove methods for a
/// sort-changed handler.
/// </summary>
internal interface ISortableCollectionView : System.ComponentModel.ICollectionView, System.Collections.IEnumerable, System.Collections.Specialized.INotifyCollectionChanged
{
    ColumnSelection SortCriteria
    {
        get;
        set;
    }

    void AddSortChangedHandler(System.EventHandler handler);

    void RemoveSortChangedHandler(System.EventHandler handler);
}
