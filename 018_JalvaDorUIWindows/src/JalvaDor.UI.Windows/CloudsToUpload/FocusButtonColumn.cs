namespace Dialogs {
    using JalvaDor.UI.Windows.Presentation.Utilities;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// FocusButtonColumn
    /// </summary>
    internal sealed class FocusButtonColumn : DataGridTemplateColumn {
        
        /// <summary>
        /// PrepareCellForEdit
        /// </summary>
        /// <param name="editingElement">editingElement</param>
        /// <param name="editingEventArgs">editingEventArgs</param>
        /// <returns>
        /// The unedited value of the cell being edited.
        /// </returns>
        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs) {
            var labelButton = VisualTreeUtilities.GetVisualChild<Button>(editingElement);
            if (((labelButton != null) 
                        && (labelButton.Name == "PART_LabelButton"))) {
                labelButton.Focus();
                return null;
            }
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }
    }
}
