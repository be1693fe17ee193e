namespace Dialogs
{
    using JalvaDor.Contracts.Files.FileSystem.Provider;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Reads the opacity of a file system node from its annotations.
    /// </summary>
    internal sealed class AnnotationOpacityConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert from source to target
        /// </summary>
        /// <param name="value">Source value</param>
        /// <param name="targetType">Target type</param>
        /// <param name="parameter">Parameter info</param>
        /// <param name="culture">The culture info</param>
        /// <returns>The opacity</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var node = value as IFileSystemNode;

            if (node == null || node.Annotations == null)
            {
                return 1d;
            }

            object opacity;

            if (!node.Annotations.TryGetValue(ResourceStrings.GetString(1711088297), out opacity) || opacity == null)
            {
                return 1d;
            }

            return (double)opacity;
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
