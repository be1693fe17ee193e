/*
 * Calls non-public instance methods of WPF's Typeface through reflection. Each method is looked up
 * by name and exact parameter list, then bound to a delegate whose first parameter is the Typeface
 * instance and cached in a static field. The public extension methods resolve their delegate,
 * forward their arguments, and throw InvalidOperationException when no matching method exists.
 * GetGlyphIndices prefers a six-parameter overload and falls back to a seven-parameter one that
 * takes an extra float pixelsPerDip.
 */
using System;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

#pragma warning disable 1591

/// <summary>
/// Calls internal Typeface methods through cached delegates.
/// </summary>
internal static class TypefaceReflectionExtensions
{
    /// <summary>
    /// Each glyph delegate has a matching resolved flag, so a failed lookup is remembered as a
    /// cached null and reflection runs at most once per overload.
    /// </summary>
    private static GlyphIndicesDelegate glyphIndicesMethod;
    private static bool glyphIndicesResolved;
    private static GlyphIndicesSpacingDelegate glyphIndicesSpacingMethod;
    private static bool glyphIndicesSpacingResolved;
    /// <summary>
    /// These two have no flag: null means "not yet found", so a missing method is searched for
    /// again on every call.
    /// </summary>
    private static MetricAltDelegate metricAltMethod;
    private static MetricDelegate metricMethod;

    /// <summary>
    /// Returns the cached result once resolved. Otherwise it does the reflection lookup and caches
    /// either the bound delegate or null.
    /// </summary>
    private static GlyphIndicesDelegate ResolveGlyphIndices()
    {
        if (glyphIndicesResolved)
        {
            return glyphIndicesMethod;
        }

        // Try to resolve the Typeface method with 6 arguments first
        Type[] parameterTypes = new Type[] {
                    typeof(CharacterBufferRange),
                    typeof(Double),
                    typeof(Double),
                    typeof(TextFormattingMode),
                    typeof(bool),
                    typeof(Int32[]).MakeByRefType()
                    };
        // Passing explicit parameter types makes GetMethod match only an overload with exactly
        // these types, or return null. The by-ref int[] type matches the method's out parameter.
        MethodInfo methodInfo = typeof(Typeface).GetMethod(
            "FontDriver_GetGlyphTypeface",
            BindingFlags.NonPublic | BindingFlags.Instance,
            null,
            parameterTypes,
            null);

        if (methodInfo == null)
        {
            // Recording the flag before returning null stops later calls from repeating the
            // lookup.
            glyphIndicesResolved = true;
            return null;
        }

        // The MethodInfo is an instance method, and the delegate has an extra leading Typeface
        // parameter, so this creates an open-instance delegate: the Typeface passed at each call
        // becomes the receiver. A mismatch between the delegate and the method signature makes
        // CreateDelegate throw.
        glyphIndicesMethod = (GlyphIndicesDelegate)Delegate.CreateDelegate(typeof(GlyphIndicesDelegate), methodInfo);
        glyphIndicesResolved = true;
        return glyphIndicesMethod;
    }

    /// <summary>
    /// Uses the same caching pattern as ResolveGlyphIndices, but for the overload that has an extra
    /// Single argument after emSize, giving seven parameters in all.
    /// </summary>
    private static GlyphIndicesSpacingDelegate ResolveGlyphIndicesSpacing()
    {
        if (glyphIndicesSpacingResolved)
        {
            return glyphIndicesSpacingMethod;
        }

        // The same method with an additional pixelsPerDip argument
        Type[] parameterTypes = new Type[] {
                    typeof(CharacterBufferRange),
                    typeof(Double),
                    typeof(Single),
                    typeof(Double),
                    typeof(TextFormattingMode),
                    typeof(Boolean),
                    typeof(Int32[]).MakeByRefType()
                    };
        MethodInfo methodInfo = typeof(Typeface).GetMethod(
            "FontDriver_GetGlyphTypeface",
            BindingFlags.NonPublic | BindingFlags.Instance,
            null,
            parameterTypes,
            null);

        if (methodInfo == null)
        {
            glyphIndicesSpacingResolved = true;
            return null;
        }

        glyphIndicesSpacingMethod = (GlyphIndicesSpacingDelegate)Delegate.CreateDelegate(typeof(GlyphIndicesSpacingDelegate), methodInfo);
        glyphIndicesSpacingResolved = true;
        return glyphIndicesSpacingMethod;
    }

    /// <summary>
    /// Tries the six-parameter overload first. That path puts PixelSnapping.GetSnapScale() in its
    /// pixelsPerDip slot, and the caller's pixelsPerDip goes unused. The caller's value reaches
    /// only the seven-parameter form, which also receives the snap scale as a separate argument.
    /// Both paths pass false for fallbackToRegular and let the bound method fill glyphIndices.
    /// </summary>
    public static void GetGlyphIndices(this Typeface typeface, CharacterBufferRange characterBufferRange, double emSize, float pixelsPerDip, TextFormattingMode textFormattingMode, out int[] glyphIndices)
    {
        GlyphIndicesDelegate glyphIndicesDelegate = ResolveGlyphIndices();
        if (glyphIndicesDelegate != null)
        {
            glyphIndicesDelegate(typeface, characterBufferRange, emSize, PixelSnapping.GetSnapScale(), textFormattingMode, false, out glyphIndices);
            return;
        }

        GlyphIndicesSpacingDelegate glyphIndicesSpacingDelegate = ResolveGlyphIndicesSpacing();
        if (glyphIndicesSpacingDelegate != null)
        {
            glyphIndicesSpacingDelegate(typeface, characterBufferRange, emSize, pixelsPerDip, PixelSnapping.GetSnapScale(), textFormattingMode, false, out glyphIndices);
            return;
        }

        // Reached only when both lookups came back null. glyphIndices is left unassigned because
        // the method exits by exception.
        throw new InvalidOperationException("You must install the hotfix: http://go.microsoft.com/fwlink/?LinkId=153586");
    }

    /// <summary>
    /// Binds FontDriver_GetGlyphTypeface3, whose four parameters follow the Typeface receiver. Only
    /// a successful result is cached.
    /// </summary>
    private static MetricAltDelegate ResolveMetricAlt()
    {
        if (metricAltMethod != null)
        {
            return metricAltMethod;
        }

        Type[] parameterTypes = new Type[] {
                typeof(Double),
                typeof(Double),
                typeof(Double),
                typeof(TextFormattingMode)
            };
        MethodInfo methodInfo = typeof(Typeface).GetMethod(
            "FontDriver_GetGlyphTypeface3",
            BindingFlags.NonPublic | BindingFlags.Instance,
            null,
            parameterTypes,
            null);

        if (methodInfo == null)
        {
            return null;
        }

        metricAltMethod = (MetricAltDelegate)Delegate.CreateDelegate(typeof(MetricAltDelegate), methodInfo);
        return metricAltMethod;
    }

    /// <summary>
    /// Delegates to the method bound by ResolveMetricAlt and returns its double unchanged. It
    /// throws if that method cannot be found.
    /// </summary>
    public static double MeasureMetric(this Typeface typeface, double emSize, double pixelsPerDip, double opticalPointSize, TextFormattingMode textFormattingMode)
    {
        MetricAltDelegate metricDelegate = ResolveMetricAlt();
        if (metricDelegate == null)
        {
            throw new InvalidOperationException("You must install the hotfix: http://go.microsoft.com/fwlink/?LinkId=153586");
        }

        return metricDelegate(typeface, emSize, pixelsPerDip, opticalPointSize, textFormattingMode);
    }

    /// <summary>
    /// Binds FontDriver_GetAdvanceWidthForMaxProportional with the same four parameter types as
    /// ResolveMetricAlt, caching only on success.
    /// </summary>
    private static MetricDelegate ResolveMetric()
    {
        if (metricMethod != null)
        {
            return metricMethod;
        }

        Type[] parameterTypes = new Type[] {
                    typeof(Double),
                    typeof(Double),
                    typeof(Double),
                    typeof(TextFormattingMode)
                };
        MethodInfo methodInfo = typeof(Typeface).GetMethod(
            "FontDriver_GetAdvanceWidthForMaxProportional",
            BindingFlags.NonPublic | BindingFlags.Instance,
            null,
            parameterTypes,
            null);

        if (methodInfo == null)
        {
            return null;
        }

        metricMethod = (MetricDelegate)Delegate.CreateDelegate(typeof(MetricDelegate), methodInfo);
        return metricMethod;
    }

    /// <summary>
    /// Uses the delegate from ResolveMetric. The exception message comes from StringLookup instead
    /// of a literal.
    /// </summary>
    public static double MeasureMetricAlt(this Typeface typeface, double emSize, double pixelsPerDip, double opticalPointSize, TextFormattingMode textFormattingMode)
    {
        MetricDelegate metricDelegate = ResolveMetric();
        if (metricDelegate == null)
        {
            throw new InvalidOperationException(StringLookup.GetString(1975053697));
        }

        return metricDelegate(typeface, emSize, pixelsPerDip, opticalPointSize, textFormattingMode);
    }

    /// <summary>
    /// Each delegate signature is the Typeface receiver followed by its resolver's parameterTypes
    /// in the same order. Change one side without the other and CreateDelegate fails.
    /// </summary>
    private delegate double MetricDelegate(Typeface typeface, double emSize, double pixelsPerDip, double opticalPointSize, TextFormattingMode textFormattingMode);

    private delegate void GlyphIndicesDelegate(Typeface typeface, CharacterBufferRange characterBufferRange, double emSize, double pixelsPerDip, TextFormattingMode textFormattingMode, bool fallbackToRegular, out int[] glyphIndices);

    private delegate void GlyphIndicesSpacingDelegate(Typeface typeface, CharacterBufferRange characterBufferRange, double emSize, float pixelsPerDip, double scale, TextFormattingMode textFormattingMode, bool fallbackToRegular, out int[] glyphIndices);

    private delegate double MetricAltDelegate(Typeface typeface, double emSize, double pixelsPerDip, double opticalPointSize, TextFormattingMode textFormattingMode);
}
