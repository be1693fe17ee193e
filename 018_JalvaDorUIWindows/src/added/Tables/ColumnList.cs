// Missing from the first commit: written from its caller (EntityRowCollection): the entity grid's columns,
// replaced all at once when a table's entities are loaded.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;

internal sealed class ColumnList : ObservableCollection<DataGridColumn>
{
    public void ReplaceAll(IEnumerable<DataGridColumn> columns)
    {
        var replacement = new List<DataGridColumn>(columns);
        Items.Clear();
        foreach (DataGridColumn column in replacement)
        {
            Items.Add(column);
        }
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
