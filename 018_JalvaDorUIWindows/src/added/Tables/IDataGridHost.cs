// Missing from the first commit: written from its implementer (TableBrowserView): a view that hosts a data grid.
using System.Windows.Controls.Primitives;

internal interface IDataGridHost
{
    Selector GetSelector();
}
