/*
 * Fills a RichTextBox from a string of inline markup through the attached FormattedText property.
 * Each change wraps the string in a Span element in the presentation namespace and parses it as
 * XML. The tree and StripPolicy go to XmlStyleNormalizer.NormalizeElements, and XamlReader loads
 * the result. The box's whole Document is then replaced with a new FlowDocument holding one
 * paragraph.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

namespace JalvaDor.UI.Windows.Presentation.Controls
{
    public class RichTextService
    {
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.RegisterAttached("FormattedText",
                                                typeof(string),
                                                typeof(RichTextBox),
                                                new FrameworkPropertyMetadata(string.Empty,
                                                                              FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                              OnFormattedTextChanged));

        public static void SetFormattedText(RichTextBox richTextBox, string value)
        {
            richTextBox.SetValue(FormattedTextProperty, value);
        }

        public static string GetFormattedText(RichTextBox richTextBox)
        {
            return (string)richTextBox.GetValue(FormattedTextProperty);
        }

        private static void OnFormattedTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichTextBox richTextBox = d as RichTextBox;
            // Targets other than RichTextBox are ignored.
            if (richTextBox == null)
            {
                return;
            }

            // A null value is treated as empty, giving an empty Span. The text is inserted
            // unescaped, so it must be well-formed XML content, and malformed markup makes
            // XDocument.Load throw.
            string xaml = (string)e.NewValue ?? string.Empty;
            XDocument doc = XDocument.Load(new XmlTextReader(new System.IO.StringReader(string.Format(@"<Span xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">{0}</Span>", xaml))) { DtdProcessing = DtdProcessing.Prohibit });
            XmlStyleNormalizer.NormalizeElements(doc, StripPolicy);
            Span span = (Span)XamlReader.Load(doc.CreateReader());
            FlowDocument flowDocument = new FlowDocument(new Paragraph(span));
            richTextBox.Document = flowDocument;
        }

        /// <summary>
        /// Returns a fixed string for elements whose local name is Span and null for all others.
        /// </summary>
        private static string StripPolicy(XElement element)
        {
            if (element.Name.LocalName == "Span")
            {
                return "JalvaDor.UI.Windows";
            }
            return null;
        }
    }
}
