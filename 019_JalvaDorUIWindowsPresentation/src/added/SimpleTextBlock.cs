using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// A light text element (the cells of the table grids): one line of text, trimmed with an ellipsis when it does not fit.
    /// </summary>
    public class SimpleTextBlock : TextBlockBase
    {
        private FormattedText formattedText;

        private FormattedText CreateFormattedText(double maxWidth)
        {
            var text = new FormattedText(
                Text ?? string.Empty,
                CultureInfo.CurrentCulture,
                FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                FontSize,
                Foreground ?? Brushes.Black,
                null,
                TextOptions.GetTextFormattingMode(this));
            text.MaxLineCount = 1;
            text.Trimming = TextTrimming.CharacterEllipsis;
            if (maxWidth > 0 && !double.IsInfinity(maxWidth))
            {
                text.MaxTextWidth = maxWidth;
            }
            return text;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Thickness padding = Padding;
            double horizontalPadding = padding.Left + padding.Right;
            formattedText = CreateFormattedText(availableSize.Width - horizontalPadding);
            return new Size(formattedText.WidthIncludingTrailingWhitespace + horizontalPadding, formattedText.Height + padding.Top + padding.Bottom);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Thickness padding = Padding;
            formattedText = CreateFormattedText(finalSize.Width - padding.Left - padding.Right);
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush background = Background;
            if (background != null)
            {
                drawingContext.DrawRectangle(background, null, new Rect(RenderSize));
            }
            if (formattedText != null)
            {
                drawingContext.DrawText(formattedText, new Point(Padding.Left, Padding.Top));
            }
        }
    }
}
