/*
 * Ignores the bound value and maps the system menu drop alignment setting to a
 * HorizontalAlignment. It returns Right when menus are right-aligned and Left otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace PopupMenus
{
    internal sealed class MenuAlignmentConverter : IValueConverter
    {
        public MenuAlignmentConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Show drop-down on the other side, depending on the setting of the user (https://stackoverflow.com/q/370949)
            var retValue = HorizontalAlignment.Left;
            // If reading the setting throws, the default of Left is kept.
            try
            {
                if (SystemParameters.MenuDropAlignment)
                {
                    retValue = HorizontalAlignment.Right;
                }
            }
            catch { }
            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
