using System.Windows;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// The WPF ListView whose items keep a multiple selection when one of the selected items is pressed
    /// (so that the selection can be dragged), with extended selection.
    /// </summary>
    public class ListView : System.Windows.Controls.ListView
    {
        public ListView()
        {
            SelectionMode = System.Windows.Controls.SelectionMode.Extended;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SelectionAwareListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SelectionAwareListViewItem;
        }
    }
}
