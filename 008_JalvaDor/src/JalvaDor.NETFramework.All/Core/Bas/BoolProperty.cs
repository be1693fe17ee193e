/// <summary>
/// Holds one bool in the ValueBase hierarchy and converts other value kinds into it. GetValueObject
/// and SetValueObject expose the bool as a boxed object. CopyFrom casts the source to one concrete
/// type per case and turns that type's value into a bool through Convert.ToBoolean. The 21 passed
/// to the base constructor is the same number that CopyFrom's case for a BoolProperty source
/// matches.
/// </summary>
internal sealed class BoolProperty : ValueBase
{
    private bool boolValue;
    public BoolProperty() : base(21)
    {
    }
    public bool Value
    {
        get
        {
            return boolValue;
        }
        set
        {
            boolValue = value;
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override object GetValueObject()
    {
        return Value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override void SetValueObject(object value)
    {
        // Convert.ToBoolean gives false for null, parses "true" or "false" text without regard to
        // case, and treats any nonzero number as true; other text throws FormatException.
        Value = System.Convert.ToBoolean(value);
    }
    public override ValueBase CopyFrom(ValueBase source)
    {
        // This call runs before the switch, so it has already taken effect when an unlisted case
        // throws.
        pv(source.cmf());
        // The numeric cases map zero to false and anything else to true. An unlisted value throws
        // without changing Value.
        switch (source.pv())
        {
            case 21:
                Value = ((BoolProperty)source).Value;
                break;
            case 23:
                Value = System.Convert.ToBoolean(((OffsetValue)source).bxw());
                break;
            case 26:
                Value = System.Convert.ToBoolean(((LongValue)source).GetValue());
                break;
            case 22:
                Value = System.Convert.ToBoolean(((CountValue)source).afd());
                break;
            case 12:
                Value = System.Convert.ToBoolean(((TimeValue)source).td());
                break;
            case 14:
                Value = System.Convert.ToBoolean(((LengthValue)source).afz());
                break;
            case 7:
                Value = System.Convert.ToBoolean(((HeightValue)source).btu());
                break;
            case 13:
                Value = System.Convert.ToBoolean((object)((HandleValue)source).tf());
                break;
            case 24:
                Value = System.Convert.ToBoolean((object)((SizeValue)source).bad());
                break;
            case 16:
                Value = System.Convert.ToBoolean(((ObjectValue)source).GetValue());
                break;
            case 6:
                Value = System.Convert.ToBoolean(((WidthValue)source).bdv());
                break;
            case 1:
                Value = System.Convert.ToBoolean(((FlagValue)source).sb());
                break;
            case 19:
                Value = System.Convert.ToBoolean((object)((PointerValue)source).vr());
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
    public override ValueBase CloneValue()
    {
        BoolProperty copy = new BoolProperty();
        copy.Value = boolValue;
        copy.pv(cmf());
        return copy;
    }
}
