/*
 * Shows one CorsMethods flag, passed as the parameter, as a bool and flips that flag on the way
 * back. Convert saves the last flags value it gets, and ConvertBack changes that saved value, so a
 * Convert call must come first.
 */
using JalvaDor.Contracts.Files.Cors;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Dialogs
{

    internal sealed class CorsMethodFlagConverter : IValueConverter
    {

        /// <summary>
        /// Starts as the enum default until Convert receives a CorsMethods value.
        /// </summary>
        private CorsMethods currentMethods;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is CorsMethods))
            {
                return false;
            }
            CorsMethods flag = (CorsMethods)parameter;
            if (!(value is CorsMethods))
            {
                return false;
            }
            else
            {
                currentMethods = (CorsMethods)value;
                // True when any bit of the parameter is set in the value.
                return (flag & currentMethods) != CorsMethods.None;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is CorsMethods))
            {
                return currentMethods;
            }
            else
            {
                // XOR flips the parameter's bits whatever bool comes in, so a set flag is cleared
                // and a clear one is set.
                currentMethods = (CorsMethods)(currentMethods ^ (CorsMethods)parameter);
                return currentMethods;
            }
        }
    }
}
