using System.Windows;
using System.Windows.Controls;

namespace JalvaDor.UI.Windows.Presentation.Utilities
{
    public static partial class DataGridUtilities
    {
        /// <summary>
        /// Makes the row that holds the element (an editor inside a cell) the selected and current item of its grid.
        /// </summary>
        /// <param name="element">An element inside a DataGrid row.</param>
        public static void FocusSelectedItem(object element)
        {
            var d = element as DependencyObject;
            var row = d == null ? null : VisualTreeUtilities.GetVisualParent<DataGridRow>(d);
            var dataGrid = row == null ? null : VisualTreeUtilities.GetVisualParent<DataGrid>(row);
            if (dataGrid == null)
            {
                return;
            }
            if (!dataGrid.SelectedItems.Contains(row.Item))
            {
                dataGrid.SelectedItem = row.Item;
            }
            dataGrid.CurrentItem = row.Item;
        }
    }
}
