/*
 * Converts values stored in 1/300 units to plain values and to integer counts. In Display mode it
 * can round to whole device pixels. It also builds transforms that mirror an area.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using JalvaDor.UI.Windows.Presentation.Utilities;

internal sealed class PixelSnapping
{
  public static double GetSnapScale()
  {
    return 300.0;
  }

  /// <summary>
  /// Example: 150 gives 0.5. In Display mode with PixelsPerDip 1.25, round(0.625) is 1, giving 0.8.
  /// Any positive input yields at least 1/300, so it never collapses to zero.
  /// </summary>
  internal static double SnapToPixel(double value, TextFormattingMode mode)
  {
    double snapped = PixelSnapping.FromScaledUnits(value);
    if (mode == TextFormattingMode.Display)
      snapped = PixelSnapping.RoundToEvenPixel(snapped);
    if (value > 0.0)
    {
      double current = snapped;
      double minimum = 1.0 / PixelSnapping.GetSnapScale();
      double larger = Math.Max(current, minimum);
      snapped = larger;
    }
    return snapped;
  }

  internal static int ToPixelCount(double value)
  {
    // Example: 0.001 * 300 = 0.3 rounds to 0, and then the clamp below lifts it to 1.
    int count = (int) Math.Round(value * PixelSnapping.GetSnapScale());
    if (value > 0.0)
    {
      int current = count;
      int minimum = 1;
      int larger = Math.Max(current, minimum);
      count = larger;
    }
    return count;
  }

  private static double FromScaledUnits(double value)
  {
    return value * (1.0 / PixelSnapping.GetSnapScale());
  }

  internal static double RoundToEvenPixel(double value)
  {
    return PixelSnapping.RoundToPixel(value, MidpointRounding.ToEven);
  }

  private static double RoundToPixel(double value, MidpointRounding rounding)
  {
    // Midpoint ties go to the even pixel count, so 2.5 device pixels becomes 2.
    return Math.Round(value * (double) PixelSnapping.GetPixelsPerDip(), rounding) / (double) PixelSnapping.GetPixelsPerDip();
  }

  internal static float GetPixelsPerDip()
  {
    return WindowUtilities.PixelsPerDip;
  }

  /// <summary>
  /// A horizontal flip maps x to width - x, so the flipped content stays within 0..width. Vertical
  /// works the same way with height.
  /// </summary>
  internal static MatrixTransform CreateInvertTransform(InvertAxes axes, double width, double height)
  {
    if (axes == InvertAxes.None)
      return (MatrixTransform) null;
    double scaleX = 1.0;
    double scaleY = 1.0;
    double offsetX = 0.0;
    double offsetY = 0.0;
    if ((axes & InvertAxes.Horizontal) != 0)
    {
      scaleX = -scaleX;
      offsetX = width;
    }
    if ((axes & InvertAxes.Vertical) != 0)
    {
      scaleY = -scaleY;
      offsetY = height;
    }
    return new MatrixTransform(scaleX, 0.0, 0.0, scaleY, offsetX, offsetY);
  }
}
