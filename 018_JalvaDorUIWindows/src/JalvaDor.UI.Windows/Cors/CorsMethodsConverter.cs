namespace Dialogs
{
    using JalvaDor.Contracts.Files.Cors;
    using System;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// Formats a set of CORS methods for display.
    /// </summary>
    internal sealed class CorsMethodsConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert from source to target
        /// </summary>
        /// <param name="value">Source value</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Parameter info</param>
        /// <param name="culture">The culture info</param>
        /// <returns>The converted value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CorsMethods methods;

            if (value == null || (methods = (CorsMethods)value) == 0)
            {
                return ResourceStrings.GetString(1711083874);
            }

            var allMethods = Enum.GetValues(typeof(CorsMethods)).OfType<CorsMethods>();
            var combined = methods;

            foreach (var method in allMethods)
            {
                combined |= method;
            }

            if (combined == methods)
            {
                return ResourceStrings.GetString(1711083889);
            }

            return methods.ToString().ToUpper();
        }

        /// <summary>
        /// Convert back from target to source
        /// </summary>
        /// <param name="value">Target value</param>
        /// <param name="targetType">Source type</param>
        /// <param name="parameter">Parameter info</param>
        /// <param name="culture">The culture info</param>
        /// <returns>Not supported</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
