/*
 * Builds a GlyphRun by calling a non-public instance method of GlyphTypeface through reflection.
 * Two signatures are tried: one with nine parameters, and one with an extra float pixels-per-dip
 * after emSize. Each lookup runs only once and its result is cached in a static field together
 * with a resolved flag. BuildGlyphRun uses the first overload it finds and throws when neither
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

internal static class GlyphRunExtensions
{
  /// <summary>
  /// The separate resolved flags let a null delegate be cached as "not found", so a failed lookup
  /// is not repeated on every call.
  /// </summary>
  private static GlyphRunExtensions.GlyphRunDelegate glyphRunDelegate;
  private static bool glyphRunDelegateResolved;
  private static GlyphRunExtensions.GlyphRunFloatDelegate glyphRunFloatDelegate;
  private static bool glyphRunFloatDelegateResolved;

  private static GlyphRunExtensions.GlyphRunDelegate GetGlyphRunDelegate()
  {
    if (GlyphRunExtensions.glyphRunDelegateResolved)
      return GlyphRunExtensions.glyphRunDelegate;
    // GetMethod with a type array matches only this exact parameter list and order. It must stay
    // in step with GlyphRunDelegate, minus its leading GlyphTypeface.
    Type[] parameterTypes = new Type[9]{ typeof (Point), typeof (CharacterBufferRange), typeof (IList<double>), typeof (double), typeof (double), typeof (bool), typeof (CultureInfo), typeof (string), typeof (TextFormattingMode) };
    MethodInfo method = typeof (GlyphTypeface).GetMethod(StringLookup.GetString(1975053480), BindingFlags.Instance | BindingFlags.NonPublic, (Binder) null, parameterTypes, (ParameterModifier[]) null);
    if (method == (MethodInfo) null)
    {
      GlyphRunExtensions.glyphRunDelegateResolved = true;
      return (GlyphRunExtensions.GlyphRunDelegate) null;
    }
    // The delegate is open over the instance method: its first parameter, GlyphTypeface, becomes
    // the call target.
    GlyphRunExtensions.glyphRunDelegate = (GlyphRunExtensions.GlyphRunDelegate) Delegate.CreateDelegate(typeof (GlyphRunExtensions.GlyphRunDelegate), method);
    GlyphRunExtensions.glyphRunDelegateResolved = true;
    return GlyphRunExtensions.glyphRunDelegate;
  }

  private static GlyphRunExtensions.GlyphRunFloatDelegate GetGlyphRunFloatDelegate()
  {
    if (GlyphRunExtensions.glyphRunFloatDelegateResolved)
      return GlyphRunExtensions.glyphRunFloatDelegate;
    // Same as the nine-parameter list, with float inserted after emSize to match
    // GlyphRunFloatDelegate.
    Type[] parameterTypes = new Type[10]{ typeof (Point), typeof (CharacterBufferRange), typeof (IList<double>), typeof (double), typeof (float), typeof (double), typeof (bool), typeof (CultureInfo), typeof (string), typeof (TextFormattingMode) };
    MethodInfo method = typeof (GlyphTypeface).GetMethod(StringLookup.GetString(1975053480), BindingFlags.Instance | BindingFlags.NonPublic, (Binder) null, parameterTypes, (ParameterModifier[]) null);
    if (method == (MethodInfo) null)
    {
      GlyphRunExtensions.glyphRunFloatDelegateResolved = true;
      return (GlyphRunExtensions.GlyphRunFloatDelegate) null;
    }
    GlyphRunExtensions.glyphRunFloatDelegate = (GlyphRunExtensions.GlyphRunFloatDelegate) Delegate.CreateDelegate(typeof (GlyphRunExtensions.GlyphRunFloatDelegate), method);
    GlyphRunExtensions.glyphRunFloatDelegateResolved = true;
    return GlyphRunExtensions.glyphRunFloatDelegate;
  }

  /// <summary>
  /// pixelsPerDip is passed on only when the nine-parameter overload is missing; otherwise it is
  /// dropped.
  /// </summary>
  public static GlyphRun BuildGlyphRun(this GlyphTypeface glyphTypeface, Point origin, CharacterBufferRange characters, IList<double> advanceWidths, double emSize, float pixelsPerDip, double hintingEmSize, bool isNullGlyph, CultureInfo culture, string deviceFontName, TextFormattingMode formattingMode)
  {
    GlyphRunExtensions.GlyphRunDelegate glyphRun = GlyphRunExtensions.GetGlyphRunDelegate();
    if (glyphRun != null)
      return glyphRun(glyphTypeface, origin, characters, advanceWidths, emSize, hintingEmSize, isNullGlyph, culture, deviceFontName, formattingMode);
    GlyphRunExtensions.GlyphRunFloatDelegate glyphRunFloat = GlyphRunExtensions.GetGlyphRunFloatDelegate();
    if (glyphRunFloat != null)
      return glyphRunFloat(glyphTypeface, origin, characters, advanceWidths, emSize, pixelsPerDip, hintingEmSize, isNullGlyph, culture, deviceFontName, formattingMode);
    // Reached only when both lookups returned null.
    throw new InvalidOperationException(StringLookup.GetString(1975053454));
  }

  private delegate GlyphRun GlyphRunDelegate(GlyphTypeface glyphTypeface, Point origin, CharacterBufferRange characters, IList<double> advanceWidths, double emSize, double hintingEmSize, bool isNullGlyph, CultureInfo culture, string deviceFontName, TextFormattingMode formattingMode);

  private delegate GlyphRun GlyphRunFloatDelegate(GlyphTypeface glyphTypeface, Point origin, CharacterBufferRange characters, IList<double> advanceWidths, double emSize, float pixelsPerDip, double hintingEmSize, bool isNullGlyph, CultureInfo culture, string deviceFontName, TextFormattingMode formattingMode);
}
