/*
 * Produces a margin that indents a TreeViewItem by Length per level of nesting. The margin has
 * only a left component, and it is negated when Negative is set. Depth comes from
 * TreeViewItemExtensions.GetDepth. That method walks the visual tree upward through GetParent, so
 * the item must already be in the visual tree when Convert runs.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace JalvaDor.UI.Windows.Theme.CloudExplorer
{
    public class ItemMarginConverter : IValueConverter
    {
        private double _length;
        private bool _negative;

        public ItemMarginConverter()
        {
        }

        public double Length
        {
            set
            {
                _length = value;
            }
            get
            {
                return _length;
            }
        }
        public bool Negative
        {
            set
            {
                _negative = value;
            }
            get
            {
                return _negative;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dep = value as TreeViewItem;
            // Any value that is not a TreeViewItem, including null, gives a zero margin.
            if (dep == null)
            {
                return new Thickness(0);
            }
            // Example: Length 19 at depth 2 with Negative set gives Thickness(-38, 0, 0, 0).
            return new Thickness(Length * dep.GetDepth() * (Negative ? -1 : 1), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public static class TreeViewItemExtensions
    {
        // Gets depth of the given tree view item in the total tree (as in nested within multiple tree view items).
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // Each recursive call adds one for each enclosing TreeViewItem, so an item placed
            // directly in the TreeView has depth 0.
            while ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }
            return 0;
        }

        // Obtaines the parent tree view item given a tree view item. Returns null if root.
        private static TreeViewItem GetParent(TreeViewItem item)
        {
            var parent = VisualTreeHelper.GetParent(item);
            // Intermediate visual elements such as panels and presenters are skipped. The walk
            // stops at the first TreeViewItem or TreeView.
            while (parent != null && !(parent is TreeViewItem || parent is TreeView))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            // Reaching a TreeView or the top of the visual tree both give null, which ends the
            // depth recursion.
            return parent as TreeViewItem;
        }
    }

}
