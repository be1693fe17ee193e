/*
 * Shortens a path string until it fits a given width, measured with a TextBlock's text settings,
 * by calling the data formatting service with ever smaller lengths.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using JalvaDor.Contracts.Data.Formatting;
using JalvaDor.UI.Windows.Presentation.Utilities;
using JalvaDor.Windows.Contracts.UI.Text;

namespace App.Shell
{
    [Export(typeof(IPathFormattingService))]
    internal sealed class PathFormattingService : IPathFormattingService
    {
        [Import]
        private IDataFormattingService dataFormattingService = null;
        
        public string FitPathString(TextBlock textBlock, double width, string pathString)
        {
            // Null or empty input comes back unchanged. A width of zero gives an empty string
            // without measuring anything.
            if (string.IsNullOrEmpty(pathString))
                return pathString;
            else if (width == 0d)
                return string.Empty;

            var length = pathString.Length;
            string shortenedPathString;

            // The loop starts at the full length and asks for one character less on each pass,
            // until the measured width is at most the given width. For example, a 40-character
            // path that only fits at 32 characters takes 9 calls.
            while (true)
            {
                shortenedPathString = this.dataFormattingService.ShortenPathString(pathString, length);
                if (!(TextUtilities.MeasureText(shortenedPathString, textBlock).Width > width))
                    break;

                length -= 1;
            }

            return shortenedPathString;
        }
    }
}
