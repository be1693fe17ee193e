using System.Windows;
using System.Windows.Controls;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// The WPF ListView with extended selection whose items keep a multiple selection when one of the selected items
    /// is pressed (so that the selection can be dragged). Without a View it lays the items out in a VirtualizingWrapPanel
    /// (icons, with selection by dragging a rectangle); with a View (details) it uses the View's layout.
    /// </summary>
    public class ListView : System.Windows.Controls.ListView
    {
        private static readonly ItemsPanelTemplate wrapPanelTemplate = CreateWrapPanelTemplate();

        public ListView()
        {
            SelectionMode = SelectionMode.Extended;
            UpdateItemsPanel();
        }

        private static ItemsPanelTemplate CreateWrapPanelTemplate()
        {
            var template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingWrapPanel)));
            template.Seal();
            return template;
        }

        private void UpdateItemsPanel()
        {
            if (View == null)
            {
                ItemsPanel = wrapPanelTemplate;
            }
            else
            {
                ClearValue(ItemsPanelProperty);
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ViewProperty)
            {
                UpdateItemsPanel();
            }
        }

        private int selectedItemsUpdateCount;

        /// <summary>Whether a batch change of the selected items is under way.</summary>
        public bool IsUpdatingSelectedItems
        {
            get { return selectedItemsUpdateCount > 0; }
        }

        /// <summary>Starts a batch change of the selected items.</summary>
        public void BeginUpdateSelectedItems()
        {
            selectedItemsUpdateCount++;
        }

        /// <summary>Ends a batch change of the selected items.</summary>
        public void EndUpdateSelectedItems()
        {
            if (selectedItemsUpdateCount > 0)
                selectedItemsUpdateCount--;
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
