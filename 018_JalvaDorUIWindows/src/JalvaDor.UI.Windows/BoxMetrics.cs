/*
 * A mutable set of five integer layout measures (width, height, depth, padding and spacing) with
 * value equality over all five. Each new instance starts from the field initialisers. A static
 * constructor builds one shared instance, and Default() hands that instance out. AreEqual is the
 * single comparison that both Equals overloads route through. GetHashCode mixes the same five
 * properties, so metrics that compare equal also hash equally.
 */
using System;

internal sealed class BoxMetrics : IEquatable<BoxMetrics>
{
    private int width = 255;

    private int height = 12;

    private int depth = 96;

    private int padding = 10;

    private int spacing = 4;

    /// <summary>
    /// Created once and returned by every Default() call, so a setter called on it changes what all
    /// later callers of Default() see.
    /// </summary>
    private static readonly BoxMetrics defaultMetrics;

    public BoxMetrics()
    {
    }

    static BoxMetrics()
    {
        BoxMetrics.defaultMetrics = new BoxMetrics();
    }

    public int Width
    {
        get
        {
            return this.width;
        }
        set
        {
            this.width = value;
        }
    }

    public int Height
    {
        get
        {
            return this.height;
        }
        set
        {
            this.height = value;
        }
    }

    public int Depth
    {
        get
        {
            return this.depth;
        }
        set
        {
            this.depth = value;
        }
    }

    public int Padding
    {
        get
        {
            return this.padding;
        }
        set
        {
            this.padding = value;
        }
    }

    public int Spacing
    {
        get
        {
            return this.spacing;
        }
        set
        {
            this.spacing = value;
        }
    }

    public static BoxMetrics Default()
    {
        return BoxMetrics.defaultMetrics;
    }

    public override bool Equals(object obj)
    {
        return BoxMetrics.AreEqual(this, obj as BoxMetrics);
    }

    public bool Equals(BoxMetrics other)
    {
        return BoxMetrics.AreEqual(this, other);
    }

    /// <summary>
    /// The reference check comes first, so two nulls or one instance compare equal. After that, a
    /// single null gives false, and Equals(object) passes null here for any object that is not a
    /// BoxMetrics.
    /// </summary>
    public static bool AreEqual(BoxMetrics left, BoxMetrics right)
    {
        if ((object)left == (object)right)
        {
            return true;
        }
        if (left == null || right == null)
        {
            return false;
        }
        return left.Width == right.Width && left.Height == right.Height && left.Depth == right.Depth && left.Padding == right.Padding && left.Spacing == right.Spacing;
    }

    /// <summary>
    /// The hash is built from all five mutable properties, so it changes whenever a setter changes
    /// any of them.
    /// </summary>
    public override int GetHashCode()
    {
        return ((((-8832819 + this.Width.GetHashCode()) * -1521134295 + this.Height.GetHashCode()) * -1521134295 + this.Depth.GetHashCode()) * -1521134295 + this.Padding.GetHashCode()) * -1521134295 + this.Spacing.GetHashCode();
    }
}
