/*
 * Measures how large a string will render in a given font by building a FormattedText and reading
 * its size. The TextBlock and Control overloads read the font family, size, style, weight, stretch
 * and text formatting mode from the element and pass them to the full overload.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalvaDor.UI.Windows.Presentation.Utilities
{
    public static class TextUtilities
    {
        public static Size MeasureText(string text, FontFamily family, double size, FontStyle style, FontWeight weight, FontStretch stretch, TextFormattingMode formattingMode)
        {
            // The brush only colours the text and does not change the measured size; flow
            // direction is left-to-right and the current culture is used.
            var formattedTextToBeMeasured = new FormattedText(
                text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(family,style,weight,stretch), size, Brushes.Black, null, formattingMode);

            // FormattedText.Width leaves out trailing whitespace.
            return new Size(formattedTextToBeMeasured.Width, formattedTextToBeMeasured.Height);
        }

        public static Size MeasureText(string text, TextBlock textBlock)
        {
            return MeasureText(
                text, textBlock.FontFamily, textBlock.FontSize, textBlock.FontStyle,
                textBlock.FontWeight, textBlock.FontStretch, TextOptions.GetTextFormattingMode(textBlock)
            );
        }

        public static Size MeasureText(string text, Control control)
        {
            return MeasureText(
                text, control.FontFamily, control.FontSize, control.FontStyle,
                control.FontWeight, control.FontStretch, TextOptions.GetTextFormattingMode(control)
            );
        }
    }
}
