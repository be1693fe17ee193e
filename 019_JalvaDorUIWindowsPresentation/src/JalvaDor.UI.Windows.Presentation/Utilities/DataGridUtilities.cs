/*
 * Helpers that find the rows, cells and column headers of a WPF DataGrid, and read or write some
 * of its non-public selection state through reflection. Row and cell lookups ask the item
 * container generators first. If virtualization has not produced a container, they call
 * ScrollIntoView and ask once more. The cell lookups build on GetRow, and GetCurrentCell combines
 * both. The selection anchor setters build a DataGridCellInfo, patch its item index through
 * SetItemIndex, and write it into the grid's private anchor field. The reflected members are
 * resolved once and cached in static fields shared by all grids.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace JalvaDor.UI.Windows.Presentation.Utilities
{
    /// <summary>
    ///     Provides utility methods to deal with a <see cref="DataGrid"/> .
    /// </summary>
    public static partial class DataGridUtilities
    {
        /// <summary>
        /// Gets the cell or column header which contains the visual part.
        /// <para>If the visual part is not about a cell nor a column header, null is returned.</para>
        /// </summary>
        /// <param name="dep"></param>
        /// <returns></returns>
        public static object GetCellOrColumnHeaderFromVisualPart(DependencyObject dep)
        {
            // Walks up the tree until it reaches a cell or a column header. It stops at the
            // DataGrid itself, so a hit on the grid's own background or scroll bars gives null
            // rather than climbing into the surrounding window. It also returns null when the walk
            // runs out of parents.
            while (dep != null && !(dep is DataGridCell|| dep is DataGridColumnHeader))
            {
                if (dep is DataGrid)
                {
                    return null;
                }

                // GetParent picks the visual or the logical parent, so content elements inside a
                // cell, which are not visuals, can still be climbed.
                dep = GetParent(dep);
            }

            return dep;
        }

        public static DataGridRow GetRow(this DataGrid dataGrid, int index)
        {
            // -1 is the usual "no item" index, for example SelectedIndex with nothing selected, so
            // it gives null instead of a lookup.
            if(index == -1)
            {
                return null;
            };

            // Returns null when row virtualization has not generated this row. The second lookup
            // after ScrollIntoView can still be null, and then null is returned.
            var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        public static DataGridRow GetRow(this DataGrid dataGrid, object item)
        {
            if (item == null)
            {
                return null;
            }

            // Same two-step lookup as the index overload, but keyed by the data item; a null item
            // gives null without scrolling.
            var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(item);
            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                dataGrid.ScrollIntoView(item);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(item);
            }
            return row;
        }

        public static DataGridRow GetRow(this DataGridCell cell)
        {
            DependencyObject parent = cell;
            // Climbs visual parents only; a cell with no DataGridRow ancestor yields null.
            while (parent != null && !(parent is DataGridRow))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as DataGridRow;
        }

        public static DataGridCell GetCell(this DataGrid dataGrid, int row, int column)
        {
            if (row == -1)
            {
                return null;
            };

            var rowContainer = dataGrid.GetRow(row);

            if (rowContainer != null)
            {
                // The cells presenter lives inside the row's template. If it is not found, the row
                // and column are scrolled into view once and searched again before giving up with
                // null.
                var presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();

                if (presenter == null)
                {
                    dataGrid.ScrollIntoView(rowContainer.Item, dataGrid.Columns[column]);
                    presenter = rowContainer.GetVisualChild<DataGridCellsPresenter>();
                    if (presenter == null)
                    {
                        return null;
                    }
                }

                // try to get the cell but it may possibly be virtualized
                var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    // now try to bring into view and retreive the cell
                    dataGrid.ScrollIntoView(rowContainer.Item, dataGrid.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }

                return cell;
            }
            return null;
        }

        public static DataGridCell GetCell(this DataGrid dataGrid, DataGridRow row, DataGridColumn column)
        {
            if (row == null || column == null)
            {
                return null;
            }

            var presenter = row.GetVisualChild<DataGridCellsPresenter>();

            if (presenter == null)
            {
                dataGrid.ScrollIntoView(row.Item, column);
                presenter = row.GetVisualChild<DataGridCellsPresenter>();
                if (presenter == null)
                {
                    return null;
                }
            }

            // The column's position in Columns is the cell's index in the presenter, as in the
            // index overload.
            var columnIndex = dataGrid.Columns.IndexOf(column);
            // try to get the cell but it may possibly be virtualized
            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            if (cell == null)
            {
                // now try to bring into view and retreive the cell
                dataGrid.ScrollIntoView(row.Item, column);
                cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            }

            return cell;
        }

        public static DataGridCell GetCurrentCell(this DataGrid dataGrid)
        {
            // With no CurrentItem or no CurrentColumn, the lookups return null without scrolling,
            // so the result is null.
            var row = GetRow(dataGrid, dataGrid.CurrentItem);
            return GetCell(dataGrid, row, dataGrid.CurrentColumn);
        }

        public static DataGridCell GetCellFromPoint(this DataGrid dataGrid, Point point)
        {
            // The point is in the grid's own coordinates. Climbing stops at the grid, so points
            // over headers or empty space return null.
            for (DependencyObject parent = (DependencyObject)dataGrid.InputHitTest(point); parent != null && !(parent is DataGrid); parent = GetParent(parent))
            {
                if (parent is DataGridCell cell)
                {
                    return cell;
                }
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject d)
        {
            // VisualTreeHelper only handles visuals, so non-visual elements fall back to their
            // logical parent.
            if (VisualTreeUtilities.IsVisual(d))
            {
                return VisualTreeHelper.GetParent(d);
            }
            else
            {
                return LogicalTreeHelper.GetParent(d);
            }
        }

        public static void RemoveCopyToClipboardKeyBinding(this DataGrid dataGrid)
        {
            //override the Ctrl+C input
            dataGrid.InputBindings.Add(new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.C, ModifierKeys.Control)));

            //besides Ctrl+C Excel also supports Ctrl+Insert for copying, therefore this is overriden as well.
            dataGrid.InputBindings.Add(new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.Insert, ModifierKeys.Control)));
        }

        /// <summary>
        /// Cached result of the reflection lookup. While it is null the lookup runs again on each
        /// call; if the property does not exist, GetIsEditingCurrentCell reports false.
        /// </summary>
        private static PropertyInfo IsEditingCurrentCellProperty;

        public static bool GetIsEditingCurrentCell(this DataGrid dataGrid)
        {
            if (IsEditingCurrentCellProperty == null)
            {
                IsEditingCurrentCellProperty = typeof(DataGrid).GetProperty("IsEditingCurrentCell", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if (IsEditingCurrentCellProperty == null)
            {
                return false;
            }

            return (bool)IsEditingCurrentCellProperty.GetValue(dataGrid);
        }

        /// <summary>
        /// Resolved once, on first use. A null result means the field is absent, and every anchor
        /// method then returns false.
        /// </summary>
        private static Lazy<FieldInfo> SelectionAnchorField = new Lazy<FieldInfo>(() => typeof(DataGrid).GetField("_selectionAnchor", BindingFlags.NonPublic | BindingFlags.Instance));

        private static FieldInfo GetSelectionAnchorField()
        {
            return SelectionAnchorField.Value;
        }

        /// <summary>
        /// Returns false only when the field is missing or holds a value of another type. It
        /// returns true with a null anchor when the grid has no anchor stored.
        /// </summary>
        public static bool TryGetSelectionAnchor(this DataGrid dataGrid, out DataGridCellInfo? anchor)
        {
            anchor = null;
            var selectionAnchorProperty = GetSelectionAnchorField();
            if (selectionAnchorProperty == null)
            {
                return false;
            }

            var value = selectionAnchorProperty.GetValue(dataGrid);
            if (value != null && value.GetType() != typeof(DataGridCellInfo))
            {
                return false;
            }

            anchor = (DataGridCellInfo?)value;
            return true;
        }

        public static bool SetSelectionAnchor(this DataGrid dataGrid, DataGridCellInfo anchor)
        {
            var selectionAnchorProperty = GetSelectionAnchorField();
            if (selectionAnchorProperty == null)
            {
                return false;
            }

            // Stores the cell info as given, including whatever item index it carries; the other
            // overloads set that index explicitly.
            selectionAnchorProperty.SetValue(dataGrid, anchor);
            return true;
        }

        public static bool SetSelectionAnchor(this DataGrid dataGrid, DataGridColumn anchorColumn, int anchorItemIndex)
        {
            // Out-of-range indexes are rejected before Items[index] is read.
            if (anchorItemIndex < 0 || anchorItemIndex >= dataGrid.Items.Count)
            {
                return false;
            }

            var selectionAnchorProperty = GetSelectionAnchorField();
            if (selectionAnchorProperty == null)
            {
                return false;
            }

            var anchorItem = dataGrid.Items[anchorItemIndex];
            var anchor = new DataGridCellInfo(anchorItem, anchorColumn);
            // The index is written to the object returned by the non-public Item property, not to
            // the struct itself, which SetItemIndex receives by value.
            anchor.SetItemIndex(anchorItemIndex);
            selectionAnchorProperty.SetValue(dataGrid, anchor);
            return true;
        }

        public static bool SetSelectionAnchor(this DataGrid dataGrid, DataGridColumn anchorColumn, object anchorItem)
        {
            if (anchorItem == null)
            {
                return false;
            }

            // IndexOf finds the first match, so an item listed twice anchors at its first
            // position; items not in the grid give false.
            var anchorItemIndex = dataGrid.Items.IndexOf(anchorItem);
            if (anchorItemIndex < 0)
            {
                return false;
            }

            var selectionAnchorProperty = GetSelectionAnchorField();
            if (selectionAnchorProperty == null)
            {
                return false;
            }

            var anchor = new DataGridCellInfo(anchorItem, anchorColumn);
            anchor.SetItemIndex(anchorItemIndex);
            selectionAnchorProperty.SetValue(dataGrid, anchor);
            return true;
        }

        private static Lazy<PropertyInfo> ItemProperty = new Lazy<PropertyInfo>(() => typeof(DataGridCellInfo).GetProperty("Item", BindingFlags.NonPublic | BindingFlags.Instance));

        private static PropertyInfo GetDataGridCellInfoItemProperty()
        {
            return ItemProperty.Value;
        }

        /// <summary>
        /// Each reflection step returns silently when a lookup fails, leaving the cell info's index
        /// as it was.
        /// </summary>
        private static void SetItemIndex(this DataGridCellInfo cellInfo, int itemIndex)
        {
            var itemProperty = GetDataGridCellInfoItemProperty();
            if (itemProperty == null)
            {
                return;
            }

            var itemValue = itemProperty.GetValue(cellInfo);
            if(itemValue == null)
            {
                return;
            }

            // Index is looked up on the runtime type of the Item value, since that type is only
            // known from the value.
            var itemIndexProperty = itemValue.GetType().GetProperty("Index", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.SetProperty);
            if (itemIndexProperty == null)
            {
                return;
            }

            itemIndexProperty.SetValue(itemValue, itemIndex);
        }

        public static void SyncVisibleCellsSelectionState(this DataGrid dataGrid)
        {
            // Does nothing unless row virtualization is on.
            if(dataGrid.EnableRowVirtualization == false)
            {
                return;
            }

            var virtualizingScrollViewer = dataGrid.GetVisualChild<ScrollViewer>();
            if (virtualizingScrollViewer == null)
            {
                return;
            }

            // The offset and viewport height are used as row counts, which holds when the viewer
            // scrolls by item. For example, offset 12.4 and viewport 20.0 give (int)12.4 = 12 and
            // (int)32.4 = 32, so rows 12 to 31 are visited.
            for (int i = (int)virtualizingScrollViewer.VerticalOffset; i < (int)(virtualizingScrollViewer.VerticalOffset + virtualizingScrollViewer.ViewportHeight); i++)
            {
                var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (row == null)
                {
                    // The first unrealized row, or a row without a presenter, ends the whole sync
                    // instead of skipping that row.
                    return;
                }

                var presenter = row.GetVisualChild<DataGridCellsPresenter>();
                if (presenter == null)
                {
                    return;
                }

                var selected = row.IsSelected;
                for (int j = 0; j < dataGrid.Columns.Count; j++)
                {
                    var dataGridCell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(j);
                    if (dataGridCell == null)
                    {
                        continue;
                    }

                    // Stops at the first realized cell that already matches the row's selection,
                    // leaving the later columns of that row unchanged.
                    if (dataGridCell.IsSelected == selected)
                    {
                        break;
                    }

                    // Copies the row's selection state onto the cell, so each visited cell matches
                    // its row.
                    dataGridCell.IsSelected = selected;
                }
            }
        }
    }
}
