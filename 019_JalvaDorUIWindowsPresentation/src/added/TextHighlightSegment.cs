namespace JalvaDor.UI.Windows.Presentation.Controls
{
    /// <summary>
    /// A part of a text to highlight: its start index and its length (the default value highlights nothing).
    /// </summary>
    public struct TextHighlightSegment
    {
        public TextHighlightSegment(int index, int length)
        {
            Index = index;
            Length = length;
        }

        public int Index { get; }

        public int Length { get; }
    }
}
