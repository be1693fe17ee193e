/*
 * Holds one char as a TypedValue whose kind code is 10. AssignFrom reads the kind code of another
 * TypedValue, casts that value to its concrete class and converts the content into this char. It
 * also copies the source's tag. Content exposes the char as an object for untyped callers. Clone
 * yields an independent copy with the same char and tag.
 */
using JalvaDor.Contracts.Queues.Provider;
using System;

internal sealed class CharValue2 : TypedValue
{
    private char charValue;

    /// <summary>
    /// Kind 10 is the code that the case 10 branch of AssignFrom uses to read another CharValue2
    /// directly.
    /// </summary>
    public CharValue2() : base(10)
    {
    }

    public char Value
    {
        get
        {
            return this.charValue;
        }
        set
        {
            this.charValue = value;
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
            // Convert.ToChar on an object gives '\0' for null, needs a string to hold exactly one
            // character, and throws for types it cannot convert.
            this.Value = Convert.ToChar(value);
        }
    }

    public override TypedValue AssignFrom(TypedValue source)
    {
        // The tag is copied before the switch, so it has already been replaced even if the
        // conversion below throws.
        this.SetTag(source.GetTag());
        switch (source.GetKind())
        {
            case 1:
            {
                this.Value = (char)((BooleanValue2)source).GetValue();
                break;
            }
            case 6:
            {
                this.Value = (char)((ByteValue)source).GetValue();
                break;
            }
            case 7:
            {
                this.Value = (char)((FloatValue)source).GetValue();
                break;
            }
            case 10:
            {
                this.Value = ((CharValue2)source).Value;
                break;
            }
            case 12:
            {
                this.Value = (char)((DoubleValue)source).GetValue();
                break;
            }
            case 13:
            {
                // The pointer value goes through int first, so only its low 16 bits reach the
                // char. For example, 0x10041 becomes 'A'.
                this.Value = (char)(int)((PointerValue)source).GetValue();
                break;
            }
            case 14:
            {
                this.Value = (char)((ULongVariant)source).GetValue();
                break;
            }
            case 16:
            {
                this.Value = Convert.ToChar(((BooleanValue)source).GetValue());
                break;
            }
            case 19:
            {
                this.Value = Convert.ToChar(((ConvertibleValue)source).GetValue());
                break;
            }
            case 21:
            {
                this.Value = Convert.ToChar(((ByteValue2)source).GetValue());
                break;
            }
            case 22:
            {
                this.Value = (char)((ShortVariant)source).GetValue();
                break;
            }
            case 23:
            {
                this.Value = (char)((Int32Value)source).Value;
                break;
            }
            case 24:
            {
                this.Value = (char)(uint)((NativeUIntValue)source).GetNativeValue();
                break;
            }
            case 26:
            {
                this.Value = (char)((DoubleValue2)source).GetValue();
                break;
            }
            // Any kind code not listed here, such as 17 or 25 which Int32Value accepts, is
            // rejected.
            default:
                throw new ArgumentOutOfRangeException();
        }
        return this;
    }

    public override TypedValue Clone()
    {
        // The copy takes both the char and the tag, so changing the clone later leaves this
        // instance untouched.
        CharValue2 clone = new CharValue2();
        clone.Value = this.charValue;
        clone.SetTag(this.GetTag());
        return clone;
    }
}
