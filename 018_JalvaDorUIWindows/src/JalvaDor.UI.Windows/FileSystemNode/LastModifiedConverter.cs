namespace Dialogs
{
    using JalvaDor.Contracts.Files.FileSystem.Provider;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Last modification date converter.
    /// </summary>
    internal sealed class LastModifiedConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Convert from source to target
        /// </summary>
        /// <param name="value">Source value</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Parameter info</param>
        /// <param name="culture">The culture info</param>
        /// <returns>The formatted date</returns>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return FormatLastModified(value[0] as FileSystemNode);
        }

        #endregion

        #region Public members

        public static string FormatLastModified(IFileSystemNode node)
        {
            if (node == null)
            {
                return string.Empty;
            }

            var dt = node.LastModificationTimeUtc;

            if (!dt.HasValue)
            {
                return string.Empty;
            }

            var t = dt.Value;

            t = t.ToLocalTime();

            return t.ToString("d");
        }

        /// <summary>
        /// Convert back from target to source
        /// </summary>
        /// <param name="value">Target value</param>
        /// <param name="targetType">Source type</param>
        /// <param name="parameter">Parameter info</param>
        /// <param name="culture">The culture info</param>
        /// <returns>Not supported</returns>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
