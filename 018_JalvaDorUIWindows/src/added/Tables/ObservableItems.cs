// Missing from the first commit: written from its callers (TableBrowserView, EntityPropertyEditorWindow, EntityRowCollection):
// an observable list whose whole content can be replaced at once, raising one Reset.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

internal sealed class ObservableItems<T> : ObservableCollection<T>
{
    public void OverwriteWith(IEnumerable<T> items)
    {
        Items.Clear();
        foreach (T item in items)
        {
            Items.Add(item);
        }
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
