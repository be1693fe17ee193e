/*
 * Lazily computes and caches font metrics and character widths for one TextBlockBase, so layout
 * can ask for them repeatedly without rebuilding typefaces. EnsureFontMetrics loads all
 * font-derived values together on the first request, and the text is snapshotted separately.
 * OnPropertyChanged drops the text cache when Text changes and drops both caches for any other
 * property that affects measure or arrange. In Ideal formatting mode, widths are read from the
 * glyph typeface. In other modes they are measured through typeface helpers and snapped to pixels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using JalvaDor.UI.Windows.Presentation.Controls;

internal sealed class TextMeasurementCache
{
  private readonly TextBlockBase textBlock;
  /// <summary>
  /// Keyed by character and kept across text changes, because a character's width here depends only
  /// on font settings. Cleared only when the font is invalidated.
  /// </summary>
  private Dictionary<char, double> charWidths = new Dictionary<char, double>();
  /// <summary>
  /// Keyed by position in the current text, for non-Ideal mode, where widths come from measuring
  /// the whole string. Cleared whenever the text changes.
  /// </summary>
  private Dictionary<int, double> indexWidths = new Dictionary<int, double>();
  private float pixelsPerDip;
  private Typeface typeface;
  private GlyphTypeface glyphTypeface;
  private string text;
  private double fontSize;
  private TextFormattingMode formattingMode;
  private FlowDirection flowDirection;
  private double lineHeight;
  private double baseline;
  private int[] glyphAdvances;
  private bool fontMetricsValid;
  private bool textValid;

  public TextMeasurementCache(TextBlockBase textBlock)
  {
    this.textBlock = textBlock;
  }

  /// <summary>
  /// Properties without FrameworkPropertyMetadata, or that affect neither measure nor arrange,
  /// leave the caches intact.
  /// </summary>
  internal void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
  {
    FrameworkPropertyMetadata metadata = e.Property.GetMetadata((DependencyObject) this.textBlock) as FrameworkPropertyMetadata;
    if (metadata == null || !metadata.AffectsMeasure && !metadata.AffectsArrange)
      return;
    if (e.Property != TextBlockBase.TextProperty)
      this.InvalidateFont();
    else
      this.InvalidateText();
  }

  public float GetPixelsPerDip()
  {
    this.EnsureFontMetrics();
    return this.pixelsPerDip;
  }

  public Typeface GetTypeface()
  {
    this.EnsureFontMetrics();
    return this.typeface;
  }

  public GlyphTypeface GetGlyphTypeface()
  {
    this.EnsureFontMetrics();
    return this.glyphTypeface;
  }

  private string GetText()
  {
    this.EnsureText();
    return this.text;
  }

  public double GetFontSize()
  {
    this.EnsureFontMetrics();
    return this.fontSize;
  }

  public TextFormattingMode GetTextFormattingMode()
  {
    this.EnsureFontMetrics();
    return this.formattingMode;
  }

  public FlowDirection GetFlowDirection()
  {
    this.EnsureFontMetrics();
    return this.flowDirection;
  }

  public double GetLineHeight()
  {
    this.EnsureFontMetrics();
    return this.lineHeight;
  }

  public double GetBaseline()
  {
    this.EnsureFontMetrics();
    return this.baseline;
  }

  public double GetCharWidth(char character)
  {
    double width;
    if (this.charWidths.TryGetValue(character, out width))
      return width;
    // A character missing from the glyph map leaves glyphIndex at 0, so it gets glyph 0's advance
    // width. Advance widths are fractions of the em, hence the multiplication by font size.
    if (this.GetTextFormattingMode() == TextFormattingMode.Ideal)
    {
      ushort glyphIndex;
      this.GetGlyphTypeface().CharacterToGlyphMap.TryGetValue((int) character, out glyphIndex);
      width = this.GetGlyphTypeface().AdvanceWidths[glyphIndex] * this.GetFontSize();
    }
    else
    {
      CharacterBufferRange charString = new CharacterBufferRange(new char[1]{ character }, 0, 1);
      int[] characterWidths;
      TypefaceReflectionExtensions.GetGlyphIndices(this.GetTypeface(), charString, this.GetFontSize(), this.GetPixelsPerDip(), this.GetTextFormattingMode(), out characterWidths);
      width = PixelSnapping.SnapToPixel((double) characterWidths[0], this.GetTextFormattingMode());
    }
    this.charWidths[character] = width;
    return width;
  }

  public double GetCharWidthAtIndex(int index)
  {
    string currentText = this.GetText();
    // Null text, or an index at or past the end, returns 0 instead of throwing.
    if (currentText == null || index >= currentText.Length)
      return 0.0;
    // Ideal-mode widths are looked up per character, so the per-character cache serves them.
    if (this.GetTextFormattingMode() == TextFormattingMode.Ideal)
      return this.GetCharWidth(currentText[index]);
    double width;
    if (this.indexWidths.TryGetValue(index, out width))
      return width;
    // The whole string is measured once, and the advances are reused for every index until the
    // text changes.
    if (this.glyphAdvances == null)
    {
      CharacterBufferRange charString = new CharacterBufferRange(currentText, 0, this.GetText().Length);
      TypefaceReflectionExtensions.GetGlyphIndices(this.GetTypeface(), charString, this.GetFontSize(), this.GetPixelsPerDip(), this.GetTextFormattingMode(), out this.glyphAdvances);
    }
    width = PixelSnapping.SnapToPixel((double) this.glyphAdvances[index], this.GetTextFormattingMode());
    this.indexWidths[index] = width;
    return width;
  }

  private void EnsureFontMetrics()
  {
    if (this.fontMetricsValid)
      return;
    this.typeface = new Typeface(this.textBlock.FontFamily, this.textBlock.FontStyle, this.textBlock.FontWeight, this.textBlock.FontStretch);
    // Throws InvalidOperationException when the font has no glyph typeface. This happens before
    // the font size and other metrics are stored, and the valid flag stays false, so the next call
    // tries again.
    if (!this.typeface.TryGetGlyphTypeface(out this.glyphTypeface))
      throw new InvalidOperationException(StringLookup.GetString(1975051676));
    this.fontSize = this.textBlock.FontSize;
    this.formattingMode = TextOptions.GetTextFormattingMode((DependencyObject) this.textBlock);
    this.flowDirection = this.textBlock.FlowDirection;
    this.pixelsPerDip = PixelSnapping.GetPixelsPerDip();
    if (this.formattingMode == TextFormattingMode.Ideal)
    {
      this.lineHeight = this.glyphTypeface.Height * this.fontSize;
      this.baseline = this.glyphTypeface.Baseline * this.fontSize;
    }
    else
    {
      this.lineHeight = TypefaceReflectionExtensions.MeasureMetric(this.typeface, this.fontSize, 1.0, (double) this.pixelsPerDip, this.formattingMode);
      this.baseline = TypefaceReflectionExtensions.MeasureMetricAlt(this.typeface, this.fontSize, 1.0, this.pixelsPerDip, this.formattingMode);
    }
    // Snapshotting the text here means the first font request also loads the text.
    this.EnsureText();
    this.fontMetricsValid = true;
  }

  private void EnsureText()
  {
    if (this.textValid)
      return;
    this.text = this.textBlock.Text;
    this.textValid = true;
  }

  private void InvalidateFont()
  {
    this.fontMetricsValid = false;
    this.typeface = (Typeface) null;
    this.glyphTypeface = (GlyphTypeface) null;
    this.charWidths.Clear();
    // A font change also invalidates the per-index widths, because they were measured with the old
    // font.
    this.InvalidateText();
  }

  private void InvalidateText()
  {
    this.textValid = false;
    this.indexWidths.Clear();
    this.glyphAdvances = (int[]) null;
    this.text = (string) null;
  }
}
