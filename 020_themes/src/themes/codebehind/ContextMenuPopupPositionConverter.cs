/*
 * Computes horizontal margins that keep a popup menu aligned with a Grid. The inputs are a bool
 * flag, the Popup and the Grid, plus an optional integer string parameter that widens or narrows
 * the result. When the system drops menus left-aligned, the left margin is the screen distance
 * from the Grid's left edge to the popup's templated parent. A negative right margin is added when
 * that parent runs past the Grid's right edge. When menus drop right-aligned, the same measure is
 * mirrored from the right edges. Malformed inputs or a false flag give a zero margin.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace PopupMenus
{
    internal sealed class PopupOffsetConverter : IMultiValueConverter
    {
        public PopupOffsetConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The checks compare exact types, so subclasses of Popup or Grid also fall back to
            // zero.
            if ((values == null) || (values.Length != 3)
                || (values[0].GetType() != typeof(bool)) || (values[1].GetType() != typeof(System.Windows.Controls.Primitives.Popup)) || (values[2].GetType() != typeof(System.Windows.Controls.Grid)))
            {
                return new Thickness(0);
            }
            // Since this is just an additional behavior showing that some things are possible, just go with simple typechecks
            if (!(bool)values[0])
            {
                return new Thickness(0);
            }

            int deltaOffset = 0;
            // if e.g. Margin="-10", then the menu should show 10 pixel before and behind the parent element width
            if (parameter is string)
            {
                // A parameter that does not parse leaves deltaOffset at 0.
                int.TryParse((string)parameter, out deltaOffset);
            }

            // Take width of parent element
            System.Windows.Controls.Grid parentElement = (System.Windows.Controls.Grid)values[2];
            double left = 0;
            double right = 0;
            // If the popup has no templated parent that is a UIElement, both margins stay 0.
            var templatedParent = ((System.Windows.Controls.Primitives.Popup)values[1]).TemplatedParent as UIElement;

            if (templatedParent != null)
            {
                if (!GetMenuDropAlignment())
                {
                    Point offset = templatedParent.PointToScreen(new Point(0d, 0d));
                    Point offsetParent = parentElement.PointToScreen(new Point(0d, 0d));

                    // Example: the parent is at screen x 100, the Grid at x 40, and delta is -10,
                    // which gives left = 50. Convert.ToInt32 rounds to the nearest whole pixel.
                    left = deltaOffset + System.Convert.ToInt32(offset.X - offsetParent.X);

                    // Example: the parent's right edge is at 300 and the Grid's right edge at 280,
                    // which gives right = -20.
                    if ((offset.X + templatedParent.RenderSize.Width) > (offsetParent.X + parentElement.ActualWidth))
                        right = right - ((offset.X + templatedParent.RenderSize.Width) - (offsetParent.X + parentElement.ActualWidth));
                }
                else
                {
                    Point offset = templatedParent.PointToScreen(new Point(templatedParent.RenderSize.Width, 0d));
                    Point offsetParent = parentElement.PointToScreen(new Point(parentElement.ActualWidth, 0d));

                    right = deltaOffset + System.Convert.ToInt32(offsetParent.X - offset.X);

                    // offset.X is the screen position of the parent's right edge. If it is smaller
                    // than the parent's width, the left edge lies left of screen x 0, and the left
                    // margin is pulled negative by that overhang.
                    if ((offset.X) < templatedParent.RenderSize.Width)
                        left = left - System.Convert.ToInt32(templatedParent.RenderSize.Width - offset.X);
                }
            }

            return new Thickness(left, 0, right, 0);
        }

        /// <summary>
        /// If reading the system setting throws, the result falls back to false, which selects the
        /// left-aligned branch.
        /// </summary>
        private bool GetMenuDropAlignment()
        {
            try
            {
                return SystemParameters.MenuDropAlignment;
            }
            catch { }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
