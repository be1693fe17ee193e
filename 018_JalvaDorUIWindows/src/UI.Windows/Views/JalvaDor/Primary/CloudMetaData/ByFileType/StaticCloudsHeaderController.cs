/*
 * Adds selection, anchor, keyboard and mouse handling to a DataGrid supplied by a subclass through
 * DataGridControl, and exposes the grid through the ICollectionViewHost members.
 * InitializeViewBindings must run once the grid exists, because it hooks the preview mouse,
 * current-cell, selection and mouse-selection-begin events that drive everything else. Mouse down
 * records what was pressed in two fields and mouse up acts on them, so clicks on already-selected
 * rows and on column headers are settled on release. While selection changing is suppressed, both
 * mouse handlers swallow the click. EndSupressSelectionChanging then restores a selection anchor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using JalvaDor.UI.Windows.Presentation.Utilities;

internal abstract partial class SelectableGridBase : UserControl, ICollectionViewHost
{
    #region Private Fields

    /// <summary>
    /// Set by BeginSupressSelectionChanging and cleared by EndSupressSelectionChanging; while true,
    /// left clicks on the grid are marked handled before any selection logic runs.
    /// </summary>
    private bool _supressSelectionChanging;
    private System.ComponentModel.ICollectionView _itemsSource;
    /// <summary>
    /// Subscriber list for current-item changes, raised from the grid's CurrentCellChanged; changed
    /// only through the compare-and-swap loops below.
    /// </summary>
    private EventHandler _currentItemChanged;
    private SelectionChangedEventHandler _selectionChanged;
    /// <summary>
    /// Set on mouse down when a click on an already-selected row must be settled on mouse up
    /// instead; it is read and reset on the next mouse up.
    /// </summary>
    private bool _markCellAnchor;
    /// <summary>
    /// Column header pressed on mouse down; a header click is reported only if mouse up lands on
    /// this same header.
    /// </summary>
    private DataGridColumnHeader _mouseMoveColumnHeader;
    /// <summary>
    /// Lazily found visual children, cached after the first successful lookup; a null result is not
    /// cached, so the search runs again on the next call.
    /// </summary>
    private ScrollViewer _scrollViewer;
    private ItemsPresenter _itemsPresenter;
    #endregion // Private Fields

    #region Properties

    public abstract JalvaDor.UI.Windows.Presentation.Controls.DataGrid DataGridControl { get; }

    #endregion // Properties

    #region Protected Abstract Methods

    /// <summary>
    /// Maps a grid item to the value used to find its anchor row; returning null makes
    /// ReconcileSelectedItemsWithCurrentItem give up.
    /// </summary>
    protected abstract object GetAnchorItem(object item);
    protected abstract bool IsSameAnchorItem(object item, object anchorItem);

    #endregion // Protected Abstract Methods

    #region Constructors

    protected SelectableGridBase()
    {
        return;
    }

    #endregion // Constructors

    #region Protected Virtual Methods

    /// <summary>
    /// When true and no modifier is held, Insert toggles the current row's selection and moves down
    /// one row.
    /// </summary>
    protected virtual bool ShouldToggleOnInsert()
    {
        return false;
    }

    #endregion // Protected Virtual Methods

    #region Public Virtual Methods

    /// <summary>
    /// Subscribes the handlers that the rest of the class depends on; calling it twice would
    /// subscribe each handler twice.
    /// </summary>
    public virtual void InitializeViewBindings()
    {
        DataGridControl.PreviewMouseLeftButtonDown += this.DataGrid_BeforeMouseDown;
        DataGridControl.PreviewMouseLeftButtonUp += this.DataGrid_BeforeMouseUp;

        DataGridControl.CurrentCellChanged += this.DataGrid_CurrentCellChanged;
        DataGridControl.SelectionChanged += this.DataGrid_SelectionChanged;
        JalvaDor.UI.Windows.Presentation.Controls.DataGridUniformRowMouseSelector.AddMouseSelectionBeginHandler(
            DataGridControl,
            new JalvaDor.UI.Windows.Presentation.Controls.MouseSelectionBeginEventHandler(DataGridUniformRowMouseSelector_MouseSelectionBegin));
    }

    #endregion // Public Virtual Methods

    public bool IsSelectionChangingSuppressed
    {
        get { return _supressSelectionChanging; }
    }

    #region Private Methods

    private void SetSupressSelectionChanging(bool value)
    {
        _supressSelectionChanging = value;
    }
    #endregion // Private Methods

    public virtual void BeginSupressSelectionChanging()
    {
        SetSupressSelectionChanging(true);
    }

    /// <summary>
    /// After clearing the flag, it first tries to move the anchor onto the matching selected row;
    /// if that fails, the anchor goes to the grid's current item instead.
    /// </summary>
    public virtual void EndSupressSelectionChanging()
    {
        SetSupressSelectionChanging(false);

        if (!ReconcileSelectedItemsWithCurrentItem())
        {
            SetMasterSelectionAnchorIndex(DataGridControl.CurrentItem);
        }
    }

    #region ICollectionViewHost Members

    public Selector SelectorControl
    {
        get { return DataGridControl; }
    }

    public System.ComponentModel.ICollectionView ItemsSource
    {
        get
        {
            return _itemsSource;

        }
    }

    /// <summary>
    /// Reassigning the same view is ignored, so the grid's ItemsSource is not reset and its state
    /// is kept.
    /// </summary>
    public void AttachCollectionView(System.ComponentModel.ICollectionView value)
    {
        if (_itemsSource == value)
        {
            return;
        }

        _itemsSource = value;

        DataGridControl.ItemsSource = _itemsSource;
    }

    public object CurrentItem
    {
        get { return DataGridControl.CurrentCell.Item; }
    }

    public void SetCurrentItem(object value)
    {
        DataGridControl.CurrentItem = value;
    }

    /// <summary>
    /// Lock-free subscribe: combine the handler into a snapshot, then swap it in only if the field
    /// still holds that snapshot, and otherwise retry with the value another thread stored.
    /// </summary>
    public void AddContentChangedHandler(EventHandler value)
    {
        EventHandler eh = _currentItemChanged;
        EventHandler eh2;

        do
        {
            eh2 = eh;
            EventHandler eh3 = (EventHandler)Delegate.Combine(eh2, value);
            eh = System.Threading.Interlocked.CompareExchange(ref _currentItemChanged, eh3, eh2);

        } while (eh != eh2);
    }

    /// <summary>
    /// Same compare-and-swap retry as AddContentChangedHandler, but using Delegate.Remove.
    /// </summary>
    public void RemoveContentChangedHandler(EventHandler value)
    {
        EventHandler eh = _currentItemChanged;
        EventHandler eh2;

        do
        {
            eh2 = eh;
            EventHandler eh3 = (EventHandler)Delegate.Remove(eh2, value);
            eh = System.Threading.Interlocked.CompareExchange(ref _currentItemChanged, eh3, eh2);

        } while (eh != eh2);
    }

    private void DataGrid_CurrentCellChanged(object sender, EventArgs e)
    {
        _currentItemChanged?.Invoke(this, EventArgs.Empty);
    }

    public System.Collections.IList SelectedItems
    {
        get { return DataGridControl.SelectedItems; }
    }

    /// <summary>
    /// Lock-free subscribe to selection changes, using the same retry loop as the content-changed
    /// handlers.
    /// </summary>
    public void AddSelectionChangedHandler(SelectionChangedEventHandler value)
    {
        SelectionChangedEventHandler eh = _selectionChanged;
        SelectionChangedEventHandler eh2;

        do
        {
            eh2 = eh;
            SelectionChangedEventHandler eh3 = (SelectionChangedEventHandler)Delegate.Combine(eh2, value);
            eh = System.Threading.Interlocked.CompareExchange(ref _selectionChanged, eh3, eh2);

        } while (eh != eh2);
    }

    public void RemoveSelectionChangedHandler(SelectionChangedEventHandler value)
    {
        SelectionChangedEventHandler eh = _selectionChanged;
        SelectionChangedEventHandler eh2;

        do
        {
            eh2 = eh;
            SelectionChangedEventHandler eh3 = (SelectionChangedEventHandler)Delegate.Remove(eh2, value);
            eh = System.Threading.Interlocked.CompareExchange(ref _selectionChanged, eh3, eh2);

        } while (eh != eh2);
    }

    public bool IsUpdatingSelectedItems
    {
        get { return DataGridControl.IsUpdatingSelectedItems; }
    }

    public void BeginUpdateSelectedItems()
    {
        DataGridControl.BeginUpdateSelectedItems();
    }

    /// <summary>
    /// Closes the batch opened by BeginUpdateSelectedItems.
    /// </summary>
    public void RefreshView()
    {
        DataGridControl.EndUpdateSelectedItems();
    }
    #endregion // ICollectionViewHost Members

    /// <summary>
    /// Marking the event handled stops the mouse selection from starting whenever
    /// CanBeginMouseSelection returns false.
    /// </summary>
    private void DataGridUniformRowMouseSelector_MouseSelectionBegin(DependencyObject sender, JalvaDor.UI.Windows.Presentation.Controls.MouseSelectionBeginEventArgs e)
    {
        if (CanBeginMouseSelection(e) == false)
        {
            e.Handled = true;
        }
    }

    protected virtual bool CanBeginMouseSelection(JalvaDor.UI.Windows.Presentation.Controls.MouseSelectionBeginEventArgs e)
    {
        return true;
    }

    #region ICollectionViewHost Members
    public virtual void RemoveItem(object collection)
    {
        DataGridControl.ScrollIntoView(collection);
    }
    #endregion // ICollectionViewHost Members

    #region ICollectionViewHost Members

    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _selectionChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Hit-tests a cell at the point, which is relative to DataGridControl, and returns its
    /// DataContext, meaning the row's data item; returns null when no cell is under the point.
    /// </summary>
    public virtual object GetItemUnderPoint(System.Windows.Point pt)
    {
        var cell = DataGridUtilities.GetCellFromPoint(DataGridControl, pt);
        if (cell != null)
            return cell.DataContext;
        return null;
    }

    public virtual void ResetView()
    {
    }

    #endregion // ICollectionViewHost Members

    #region Mouse and Keyboard Handling

    /// <summary>
    /// Records the press for DataGrid_BeforeMouseUp. Focus is captured before the click can move
    /// it, so the "already selected" rule only applies to a grid that had focus.
    /// </summary>
    private void DataGrid_BeforeMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        _markCellAnchor = false;
        _mouseMoveColumnHeader = null;

        var wasFocusWithin =
            DataGridControl.IsKeyboardFocusWithin;

        if (!DataGridControl.IsKeyboardFocusWithin)
        {
            // Looks up a visual child by a name from ResourceStrings; if the click hits inside it,
            // the current item's cell takes focus.
            var uiElement =
                VisualTreeUtilities.GetVisualChild(
                    DataGridControl,
                    ResourceStrings.GetString(1711084048)
                ) as UIElement;

            if (uiElement != null && uiElement.InputHitTest(e.GetPosition(uiElement)) != null)
            {
                FocusCurrentItem();
            }
        }

        if (IsSelectionChangingSuppressed)
        {
            e.Handled = true;
            return;
        }

        var dataSourceItem = GetItemUnderPoint(e.GetPosition(DataGridControl));

        if (dataSourceItem != null)
        {
            // Clicking an already-selected row is settled on mouse up. With one row selected this
            // needs Ctrl, which toggles that row off. With several rows selected any click without
            // Shift qualifies. Handling the event stops the grid from changing the selection on
            // press.
            if (wasFocusWithin && DataGridControl.SelectedItems.Cast<object>().FirstOrDefault(i => i == dataSourceItem) != null)
            {
                if (DataGridControl.SelectedItems.Count == 1)
                {
                    if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                    {
                        _markCellAnchor = true;
                        e.Handled = true;
                    }
                }
                else if (DataGridControl.SelectedItems.Count > 1)
                {
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                    {
                        _markCellAnchor = true;
                        e.Handled = true;
                    }
                }
            }

            // A press on a row never counts as a header press, so _mouseMoveColumnHeader stays
            // null.
            return;
        }

        // Any press off a row records the column header that was pressed, if there is one.
        _mouseMoveColumnHeader =
            DataGridUtilities.GetCellOrColumnHeaderFromVisualPart(
                (DependencyObject)e.OriginalSource
            ) as DataGridColumnHeader;

    }

    private void DataGrid_BeforeMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Both pieces of press state are copied and cleared first, so a release that returns early
        // still leaves no stale state for the next click.
        var markCellAnchor = _markCellAnchor;
        _markCellAnchor = false;

        var mouseMoveColumnHeader = _mouseMoveColumnHeader;
        _mouseMoveColumnHeader = null;

        if (IsSelectionChangingSuppressed)
        {
            e.Handled = true;
            return;
        }

        // Shift at release time cancels the deferred handling, leaving the grid's own selection
        // result.
        if (markCellAnchor && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
        {
            var dataSourceItem = GetItemUnderPoint(e.GetPosition(DataGridControl));
            if (dataSourceItem != null)
            {
                DataGridControl.BeginUpdateSelectedItems();

                object newCurrentItem = null;
                // Ctrl toggles the clicked row and makes it the anchor. Without Ctrl, the
                // selection collapses to the clicked row unless it is already the only selected
                // row. For example, with rows A, B and C selected, clicking B without Ctrl leaves
                // only B selected.
                if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) != 0)
                {
                    if (DataGridControl.SelectedItems.Contains(dataSourceItem))
                        DataGridControl.SelectedItems.Remove(dataSourceItem);
                    else
                        DataGridControl.SelectedItems.Add(dataSourceItem);

                    SetMasterSelectionAnchorIndex(dataSourceItem);
                    newCurrentItem = dataSourceItem;
                }
                else if (DataGridControl.SelectedItems.Count != 1 || DataGridControl.SelectedItems[0] != dataSourceItem)
                {
                    DataGridControl.SelectedItems.Clear();
                    DataGridControl.SelectedItems.Add(dataSourceItem);

                    SetMasterSelectionAnchorIndex(dataSourceItem);
                    newCurrentItem = dataSourceItem;
                }

                DataGridControl.EndUpdateSelectedItems();

                // The current item changes only when the selection changed, and only after the
                // batch is closed.
                if (newCurrentItem != null)
                    DataGridControl.CurrentItem = newCurrentItem;

                FocusCurrentItem();
            }

            return;
        }

        var mouseUpColumnHeader =
            DataGridUtilities.GetCellOrColumnHeaderFromVisualPart(
                (DependencyObject)e.OriginalSource
            ) as DataGridColumnHeader;

        // Only a press and release on the same header, with the release still inside its bounds,
        // counts as a click; dragging off the header cancels it.
        if (mouseUpColumnHeader != null && mouseUpColumnHeader == mouseMoveColumnHeader)
        {
            var pt = e.GetPosition(mouseMoveColumnHeader);
            var rect = new Rect(new System.Windows.Size(mouseMoveColumnHeader.ActualWidth, mouseMoveColumnHeader.ActualHeight));
            if (rect.Contains(pt))
            {
                this.OnColumnHeaderClick(mouseMoveColumnHeader.Column);

                if (DataGridControl.IsFocused == false)
                {
                    FocusCurrentItem();
                }
            }
        }

    }

    protected virtual void OnColumnHeaderClick(DataGridColumn column)
    {
    }

    /// <summary>
    /// True when the point hits an element that lies inside a DataGridRowsPresenter or contains
    /// one.
    /// </summary>
    public virtual bool IsIndexPoint(System.Windows.Point pt)
    {
        var element = DataGridControl.InputHitTest(pt) as DependencyObject;
        if (element == null)
            return false;

        if (VisualTreeUtilities.GetVisualParent<System.Windows.Controls.Primitives.DataGridRowsPresenter>(element, true) != null)
            return true;

        if (VisualTreeUtilities.GetVisualChild<System.Windows.Controls.Primitives.DataGridRowsPresenter>(element) != null)
            return true;

        return false;
    }

    /// <summary>
    /// Places a popup below the last selected cell, or below the column headers when no cell is
    /// selected. The column comes from GetColumnForAnchor first, then the current column. Target
    /// stays null when neither column exists.
    /// </summary>
    public virtual void GetPlacementTarget(out UIElement target, out System.Windows.Controls.Primitives.PlacementMode placementMode)
    {
        target = null;

        placementMode = System.Windows.Controls.Primitives.PlacementMode.Bottom;

        if (DataGridControl.SelectedCells.Count > 0)
        {
            var cell = DataGridControl.SelectedCells[DataGridControl.SelectedCells.Count - 1];

            var column = GetColumnForAnchor() ?? DataGridControl.CurrentColumn;
            if (column != null)
            {
                target = column.GetCellContent(cell.Item);
            }
        }
        else
        {
            var columnHeadersPresenter = VisualTreeUtilities.GetVisualChild<System.Windows.Controls.Primitives.DataGridColumnHeadersPresenter>(DataGridControl);
            target = columnHeadersPresenter;
        }

    }

    public virtual bool CanDragStart
    {
        get { return true; }
    }

    public virtual bool CanStartRowSelect
    {
        get { return true; }
    }

    /// <summary>
    /// Shift+Tab and Shift+Return are swallowed, but only when Shift is the sole modifier.
    /// </summary>
    protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
    {
        if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
        {
            switch (e.Key)
            {
                case Key.Tab:
                case Key.Return:
                    e.Handled = true;
                    return;
                default:
                    break;
            }
        }

        switch (e.Key)
        {
            case Key.Down:
            case Key.Up:
                DataGrid_OnPreviewUpOrDown(e);
                break;

            case Key.Home:
            case Key.End:
                DataGrid_OnPreviewHomeOrEnd(e);
                break;

            case Key.Insert:
                DataGrid_OnPreviewInsert(e);
                break;

            default:
                break;
        }
    }

    private void DataGrid_OnPreviewInsert(System.Windows.Input.KeyEventArgs e)
    {
        if (this.ShouldToggleOnInsert() && Keyboard.Modifiers == ModifierKeys.None)
        {
            ToggleSelectedItem();

            e.Handled = true;
        }
    }

    /// <summary>
    /// With a single unselected item, Up or Down selects it and makes it current.
    /// </summary>
    private void DataGrid_OnPreviewUpOrDown(KeyEventArgs e)
    {
        if (DataGridControl.Items.Count == 1 && DataGridControl.SelectedItems.Count == 0)
        {
            var obj = DataGridControl.Items[0];
            DataGridControl.SelectedItems.Add(obj);
            DataGridControl.CurrentItem = obj;

            e.Handled = true;
        }

        // With several rows selected and the current row at the edge in the key's direction, the
        // key is consumed. With Shift alone, the current row is made the selected item only if it
        // is not selected already. Otherwise the selection collapses to the current row, which
        // also becomes the anchor.
        if (DataGridControl.SelectedItems.Count > 1)
        {

            bool wasUp = e.Key == System.Windows.Input.Key.Up;

            object current = DataGridControl.CurrentItem;

            if ((wasUp && current == DataGridControl.Items[0]) ||
                (!wasUp && current == DataGridControl.Items[DataGridControl.Items.Count - 1]))
            {
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    if (!DataGridControl.SelectedItems.Contains(current))
                        DataGridControl.SelectedItem = current;
                }
                else
                {
                    DataGridControl.BeginUpdateSelectedItems();
                    {
                        DataGridControl.SelectedItems.Clear();
                        DataGridControl.SelectedItems.Add(current);
                    }
                    DataGridControl.EndUpdateSelectedItems();

                    DataGridControl.SelectedItem = current;
                    this.SetMasterSelectionAnchorIndex(current);
                }
                e.Handled = true;
            }
        }
    }

    private void DataGrid_OnPreviewHomeOrEnd(System.Windows.Input.KeyEventArgs e)
    {
        if (DataGridControl.Items.Count == 0)
            return;

        var isHome = e.Key == Key.Home;

        // A plain Home or End selects only the first or last row, makes it current and the anchor,
        // focuses it, and scrolls to that end.
        if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
        {
            var index = isHome ? 0 : DataGridControl.Items.Count - 1;

            var obj = DataGridControl.Items[index];
            DataGridControl.BeginUpdateSelectedItems();
            {
                DataGridControl.SelectedItems.Clear();
                DataGridControl.SelectedItems.Add(obj);
            }
            DataGridControl.EndUpdateSelectedItems();

            DataGridControl.CurrentItem = obj;

            SetAnchorAtIndex(index);

            FocusCurrentItem();

            if (GetScrollViewer() != null)
            {
                if (isHome)
                    GetScrollViewer().ScrollToHome();
                else
                    GetScrollViewer().ScrollToEnd();
            }

            e.Handled = true;
        }
        else if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Shift)
        {
            // Shift+Home or Shift+End keeps the anchor at the far end of a contiguous selection
            // block that runs through the current row. Example: rows 3 to 5 are selected, row 5 is
            // current, and Shift+Home is pressed. Counting from 5 toward higher indexes gives 1,
            // which is not 3. Counting toward lower indexes gives 3, so currentIndex becomes 5 - 2
            // = 3. Rows 0 to 3 are then selected.
            int currentIndex = 0;

            var currentCell = DataGridControl.CurrentCell;
            currentIndex = DataGridControl.Items.IndexOf(currentCell.Item);

            DataGridControl.BeginUpdateSelectedItems();
            {
                int i = GetCountOfSelectedItemsFromIndex(currentIndex, isHome);
                if (i == DataGridControl.SelectedItems.Count)
                    currentIndex += isHome ? i - 1 : -(i - 1);
                else
                {
                    i = GetCountOfSelectedItemsFromIndex(currentIndex, !isHome);
                    if (i == DataGridControl.SelectedItems.Count)
                        currentIndex += isHome ? -(i - 1) : i - 1;
                }

                // If the selection is not one block, the current row is the pivot. If the current
                // item is not found, the index is -1: Home then selects nothing, and End selects
                // every row because of Math.Max.
                DataGridControl.SelectedItems.Clear();
                if (isHome)
                {
                    for (int n = 0; n <= currentIndex; ++n)
                        DataGridControl.SelectedItems.Add(DataGridControl.Items[n]);

                    currentIndex = 0;
                }
                else
                {
                    for (int n = Math.Max(0, currentIndex); n < DataGridControl.Items.Count; ++n)
                        DataGridControl.SelectedItems.Add(DataGridControl.Items[n]);

                    currentIndex = DataGridControl.Items.Count - 1;
                }
            }
            DataGridControl.EndUpdateSelectedItems();

            DataGridControl.CurrentItem = DataGridControl.Items[currentIndex];

            e.Handled = true;
        }
    }

    /// <summary>
    /// Counts consecutive selected rows starting at index, moving toward higher indexes when isDown
    /// is true and toward lower ones otherwise. It stops at the first unselected row, and returns 0
    /// when index is out of range.
    /// </summary>
    private int GetCountOfSelectedItemsFromIndex(int index, bool isDown)
    {
        if (index < 0 || index >= DataGridControl.Items.Count)
            return 0;

        int i = 0;

        if (isDown)
        {
            for (int cur = index; cur <= DataGridControl.Items.Count - 1; ++cur)
            {
                object obj = DataGridControl.Items[cur];
                if (!DataGridControl.SelectedItems.Contains(obj))
                    break;
                ++i;
            }
        }
        else
        {
            for (int cur = index; cur >= 0; --cur)
            {
                object obj = DataGridControl.Items[cur];
                if (!DataGridControl.SelectedItems.Contains(obj))
                    break;
                ++i;
            }
        }

        return i;
    }

    /// <summary>
    /// Toggles the current row's selection, then moves the current item to the next row and scrolls
    /// it into view; on the last row the current item stays put.
    /// </summary>
    private void ToggleSelectedItem()
    {
        if (DataGridControl.Items.Count == 0)
        {
            return;
        }

        object selectedDataContext = null;

        var currentCell = DataGridControl.CurrentCell;
        selectedDataContext = currentCell.Item;

        int selectedIndex = DataGridControl.Items.IndexOf(selectedDataContext);

        if (!DataGridControl.SelectedItems.Contains(selectedDataContext))
        {
            DataGridControl.SelectedItems.Add(selectedDataContext);
        }
        else
        {
            DataGridControl.SelectedItems.Remove(selectedDataContext);
        }

        if (selectedIndex < DataGridControl.Items.Count - 1)
        {
            var obj = DataGridControl.Items[selectedIndex + 1];

            DataGridControl.CurrentItem = obj;

            DataGridControl.ScrollIntoView(obj);
        }
    }

    /// <summary>
    /// Moves the selection anchor, keeping its column, to the first item that IsSameAnchorItem
    /// matches with the anchor's GetAnchorItem value. It returns false when there is no anchor or
    /// item, when no match is found, or when the match is not selected.
    /// </summary>
    private bool ReconcileSelectedItemsWithCurrentItem()
    {
        DataGridCellInfo? currentCell;
        if (!DataGridUtilities.TryGetSelectionAnchor(DataGridControl, out currentCell) || !currentCell.HasValue)
        {
            return false;
        }

        var item = currentCell.Value.Item;
        if (item == null)
            return false;

        var anchorItem = GetAnchorItem(item);
        if (anchorItem == null)
            return false;

        var dataSourceItemAnchor = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<object>(DataGridControl.Items), i =>
            {
                return IsSameAnchorItem(i, anchorItem);
            });

        if (dataSourceItemAnchor == null || !DataGridControl.SelectedItems.Contains(dataSourceItemAnchor))
            return false;

        var selectedItem = dataSourceItemAnchor;
        var selectedItemCellInfo = new DataGridCellInfo(selectedItem, currentCell.Value.Column);
        return DataGridUtilities.SetSelectionAnchor(DataGridControl, selectedItemCellInfo);
    }

    /// <summary>
    /// Here the current column is tried before GetColumnForAnchor, the reverse of
    /// GetPlacementTarget; without a column, no anchor is set.
    /// </summary>
    protected bool SetAnchorAtIndex(int index)
    {
        var anchorColumn = DataGridControl.CurrentColumn ?? GetColumnForAnchor();
        if (anchorColumn == null)
            return false;
        return DataGridUtilities.SetSelectionAnchor(DataGridControl, anchorColumn, index);
    }

    public bool SetMasterSelectionAnchorIndex(object dataSourceItem)
    {
        var anchorColumn = DataGridControl.CurrentColumn ?? GetColumnForAnchor();
        if (anchorColumn == null)
            return false;

        return DataGridUtilities.SetSelectionAnchor(DataGridControl, anchorColumn, dataSourceItem);
    }

    /// <summary>
    /// Does nothing when there is no current item or it is no longer in Items.
    /// </summary>
    protected void FocusCurrentItem()
    {
        var currentItem = DataGridControl.CurrentItem;
        if (currentItem == null)
            return;

        var index = DataGridControl.Items.IndexOf(currentItem);
        if (index < 0)
            return;

        TrySelectIndex(index);
    }

    /// <summary>
    /// Focuses the cell in the first column of that row. It returns true for any index in range,
    /// even when no cell is found to focus.
    /// </summary>
    public bool TrySelectIndex(int index)
    {
        if (index < 0 || DataGridControl.Items.Count == 0)
            return false;

        if (index > DataGridControl.Items.Count - 1)
            return false;

        var cell = DataGridUtilities.GetCell(DataGridControl, index, 0);
        if (cell != null)
            cell.Focus();

        return true;
    }

    protected ScrollViewer GetScrollViewer()
    {
        if (_scrollViewer == null)
            _scrollViewer = VisualTreeUtilities.GetVisualChild<ScrollViewer>(DataGridControl);

        return _scrollViewer;
    }

    /// <summary>
    /// Found by searching under a visual child named through ResourceStrings, then cached once
    /// found; null is returned while that child is missing.
    /// </summary>
    public System.Windows.Controls.ItemsPresenter ItemsPresenter
    {
        get
        {
            if (_itemsPresenter != null)
                return _itemsPresenter;

            var scrollContentPresenter = VisualTreeUtilities.GetVisualChild(DataGridControl, ResourceStrings.GetString(1711084091));
            if (scrollContentPresenter == null)
                return null;

            _itemsPresenter = VisualTreeUtilities.GetVisualChild<ItemsPresenter>(scrollContentPresenter);
            return _itemsPresenter;
        }
    }

    #endregion // Mouse and Keyboard Handling
}
