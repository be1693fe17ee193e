/*
 * Holds one int as a TypedValue whose kind code is 23. Content takes boxed numbers of many types:
 * it uses explicit casts for the common wide and floating types and Convert.ToInt32 for everything
 * else. AssignFrom dispatches on the source's kind code and converts that typed value into the
 * int. It copies the source's tag first. Clone copies both the value and the tag into a new
 * instance.
 */
using System;

internal sealed class Int32Value : TypedValue
{
    private int intValue;

    /// <summary>
    /// Kind 23 matches the case 23 branch of AssignFrom, which copies another Int32Value's int
    /// unchanged.
    /// </summary>
    public Int32Value() : base(23)
    {
    }

    public Int32Value(int value) : this()
    {
        this.intValue = value;
    }

    public int Value
    {
        get
        {
            return this.intValue;
        }
        set
        {
            this.intValue = value;
        }
    }

    public override object Content
    {
        get
        {
            return this.Value;
        }
        set
        {
            // Explicit casts, unlike Convert.ToInt32, truncate floating values and, in an
            // unchecked context, wrap integers that are out of range instead of throwing. For
            // example, 2.7 as a double gives 2, where Convert would round to 3, and uint
            // 4294967295 gives -1. ushort always fits.
            if (value is long)
            {
                this.Value = (int)(long)value;
                return;
            }
            if (value is ushort)
            {
                this.Value = (int)(ushort)value;
                return;
            }
            if (value is uint)
            {
                this.Value = (int)(uint)value;
                return;
            }
            if (value is ulong)
            {
                this.Value = (int)(ulong)value;
                return;
            }
            if (value is float)
            {
                this.Value = (int)(float)value;
                return;
            }
            if (value is double)
            {
                this.Value = (int)(double)value;
                return;
            }
            // Every other type, including int, short, byte, bool and numeric strings, goes through
            // Convert, and null gives 0.
            this.Value = Convert.ToInt32(value);
        }
    }

    public override TypedValue Clone()
    {
        // The new instance receives the value and the tag, so later changes to either object do
        // not affect the other.
        Int32Value clone = new Int32Value();
        clone.Value = this.intValue;
        clone.SetTag(this.GetTag());
        return clone;
    }

    public override TypedValue AssignFrom(TypedValue source)
    {
        // The tag is set before conversion, so a throwing case still leaves the source's tag in
        // place.
        this.SetTag(source.GetTag());
        switch (source.GetKind())
        {
            case 1:
            {
                this.Value = (int)((BooleanValue2)source).GetValue();
                break;
            }
            case 6:
            {
                this.Value = (int)((ByteValue)source).GetValue();
                break;
            }
            case 7:
            {
                this.Value = (int)((FloatValue)source).GetValue();
                break;
            }
            case 12:
            {
                this.Value = (int)((DoubleValue)source).GetValue();
                break;
            }
            case 13:
            {
                this.Value = (int)((PointerValue)source).GetValue();
                break;
            }
            case 14:
            {
                this.Value = (int)((ULongVariant)source).GetValue();
                break;
            }
            case 16:
            {
                this.Value = Convert.ToInt32(((BooleanValue)source).GetValue());
                break;
            }
            case 17:
            {
                this.Value = (int)((DecimalValue)source).GetValue();
                break;
            }
            case 19:
            {
                this.Value = Convert.ToInt32(((ConvertibleValue)source).GetValue());
                break;
            }
            case 21:
            {
                // The value goes through Convert.ToByte first, so it must fit in 0 to 255, or
                // Convert throws OverflowException, before it is widened to int.
                this.Value = Convert.ToInt32((int)Convert.ToByte(((ByteValue2)source).GetValue()));
                break;
            }
            case 22:
            {
                this.Value = (int)((ShortVariant)source).GetValue();
                break;
            }
            case 23:
            {
                this.Value = ((Int32Value)source).Value;
                break;
            }
            case 24:
            {
                this.Value = (int)(uint)((NativeUIntValue)source).GetNativeValue();
                break;
            }
            case 25:
            {
                this.Value = (int)((CharValue)source).GetValue();
                break;
            }
            case 26:
            {
                // Unlike the casting cases such as 12, this uses Convert.ToInt32. For a floating
                // value it rounds half to even and throws on overflow, instead of truncating.
                this.Value = Convert.ToInt32(((DoubleValue2)source).GetValue());
                break;
            }
            default:
                // Kind 10 (CharValue2) is not handled here, so assigning a CharValue2 to an
                // Int32Value throws.
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }
}
