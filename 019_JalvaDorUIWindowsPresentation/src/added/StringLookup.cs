using System.Collections.Generic;

/// <summary>
/// The string table of JalvaDor.UI.Windows.Presentation, keyed as the calls read it.
/// The first commit lacks the table; each text is inferred from its call site.
/// </summary>
internal static class StringLookup
{
    private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
    {
        // XmlStyleNormalizer: HTML element names (lower case) and the flow content elements they become
        { 1975050483, "br" },
        { 1975050332, "LineBreak" },
        { 1975050469, "strike" },
        { 1975050326, "Span" },
        { 1975050456, "p" },
        { 1975050451, "paragraph" },
        { 1975050295, "Paragraph" },
        { 1975050435, "span" },
        { 1975050420, "b" },
        { 1975050412, "bold" },
        { 1975050279, "Bold" },
        { 1975050401, "i" },
        { 1975050393, "italic" },
        { 1975050264, "Italic" },
        { 1975050380, "a" },
        { 1975050372, "hyperlink" },
        { 1975056783, "Hyperlink" },
        { 1975050356, "u" },
        { 1975050348, "underline" },
        { 1975050255, "Underline" },
        // XmlStyleNormalizer: attributes
        { 1975050751, "href" },
        { 1975050736, "NavigateUri" },
        { 1975050722, "Style" },
        { 1975050710, "{{StaticResource {0}}}" },
        { 1975050676, "style" },
        { 1975051554, "{" },
        // XmlStyleNormalizer: CSS properties and the attributes they become
        { 1975050664, "color" },
        { 1975050589, "Foreground" },
        { 1975050650, "font-style" },
        { 1975050572, "FontStyle" },
        { 1975050556, "normal" },
        { 1975050547, "oblique" },
        { 1975050629, "font-weight" },
        { 1975050529, "FontWeight" },
        { 1975050615, "text-decoration" },
        { 1975053892, "TextDecorations" },
        // font weight names, in the order of System.Windows.FontWeights
        { 1975050512, "thin" },
        { 1975050501, "extralight" },
        { 1975054068, "ultralight" },
        { 1975054055, "light" },
        { 1975054043, "regular" },
        { 1975054025, "medium" },
        { 1975054012, "demibold" },
        { 1975053997, "semibold" },
        { 1975053986, "extrabold" },
        { 1975053970, "ultrabold" },
        { 1975053954, "black" },
        { 1975053942, "heavy" },
        { 1975053930, "extrablack" },
        { 1975053909, "ultrablack" },
        // text decorations: CSS names and TextDecorations values
        { 1975050315, "strikethrough" },
        { 1975054332, "overline" },
        { 1975054317, "baseline" },
        { 1975053874, "OverLine" },
        { 1975053859, "Strikethrough" },
        { 1975053839, "Baseline" },
        { 1975057670, "," },
        // SelectorInternals: Selector's internal selected items collection
        { 1975050989, "selector" },
        { 1975050982, "SelectedItemsImpl" },
        { 1975050958, "System.Windows.Controls.SelectedItemCollection" },
        { 1975050901, "IsUpdatingSelectedItems" },
        { 1975050875, "BeginUpdateSelectedItems" },
        { 1975050840, "EndUpdateSelectedItems" },
        { 1975050815, "The selection internals of this WPF version are not supported." },
        // text measurement and glyph runs
        { 1975051676, "The typeface of the text block has no glyph typeface." },
        { 1975053480, "ComputeUnshapedGlyphRun" },
        { 1975053454, "The glyph run cannot be built with this WPF version." },
        { 1975053697, "The font metric cannot be measured with this WPF version." },
        // resources
        { 1975054161, "JalvaDor.UI.Windows.Presentation.Properties.Resources" },
        { 1975057032, "6" },
        // template part and dependency property names
        { 1975058243, "PART_ItemsPanel" },
        { 1975058296, "MinimumVisibleItemsCount" },
        { 1975058265, "CollapsedItemsCount" },
        { 1975058188, "PART_ContentHost" },
        { 1975056353, "DragDropAutoScrollingEnabled" },
        { 1975056322, "SelectionRegionAutoScrollingEnabled" },
        { 1975056276, "LineSizeForVerticalChange" },
        { 1975056244, "LineSizeForHorizontalChange" },
        { 1975056214, "DragDropHandler" },
        { 1975056182, "SelectionRegionHandler" },
    };

    public static string GetString(int id)
    {
        string text;
        return strings.TryGetValue(id, out text) ? text : null;
    }
}
