namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// The WPF DataGrid with its batch selection update opened to its hosts and rows selectable by dragging the mouse
    /// (DataGridUniformRowMouseSelector).
    /// </summary>
    public class DataGrid : System.Windows.Controls.DataGrid
    {
        public DataGrid()
        {
            DataGridUniformRowMouseSelector.Attach(this);
        }

        /// <summary>Starts a batch of changes to SelectedItems, which raises SelectionChanged once at its end.</summary>
        public new void BeginUpdateSelectedItems()
        {
            base.BeginUpdateSelectedItems();
        }

        /// <summary>Ends the batch of changes to SelectedItems started by BeginUpdateSelectedItems.</summary>
        public new void EndUpdateSelectedItems()
        {
            base.EndUpdateSelectedItems();
        }

        /// <summary>Gets whether a batch of changes to SelectedItems is open.</summary>
        public new bool IsUpdatingSelectedItems
        {
            get { return base.IsUpdatingSelectedItems; }
        }
    }
}
