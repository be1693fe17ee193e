/*
 * Stores a 64-bit signed integer as the ValueBase kind with code 26, which is set in the base
 * constructor. SetBoxedValue turns any boxed object into the long. CopyFrom picks a cast by the
 * source's kind code and calls that subclass's own accessor. Both Clone and CopyFrom also pass the
 * cmf value through pv.
 */
using System;


internal sealed class LongValue : ValueBase {
    
    private long value;
    
    public LongValue() : 
            base(26) {
    }
    
    public LongValue(long value) : 
            this() {
        this.value = value;
    }
    
    public long GetValue() {
        return this.value;
    }
    
    public void SetValue(long value) {
        this.value = value;
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    public override object GetBoxedValue() {
        return this.GetValue();
    }
    
    [System.Runtime.CompilerServices.SpecialName()]
    public override void SetBoxedValue(object value) {
        // ulong, float and double are cast directly instead of going through Convert.ToInt64, so
        // they wrap or truncate rather than round or throw: a ulong of 2^64-1 becomes -1, and a
        // double of 2.7 becomes 2.
        if ((value is ulong)) {
            this.SetValue(((long)(((ulong)(value)))));
        }
        else {
            if ((value is float)) {
                this.SetValue(((long)(((float)(value)))));
            }
            else {
                if ((value is double)) {
                    this.SetValue(((long)(((double)(value)))));
                }
                else {
                    // Every other type goes through Convert.ToInt64, which rounds decimals, parses
                    // strings and throws for types it cannot convert.
                    this.SetValue(System.Convert.ToInt64(value));
                }
            }
        }
    }
    
    public override ValueBase Clone() {
        LongValue clone = new LongValue();
        clone.SetValue(this.value);
        clone.pv(this.cmf());
        return clone;
    }

    public override ValueBase CopyFrom(ValueBase source) {
        // The cmf value is copied before the switch, so it has already been overwritten if an
        // unknown kind then throws.
        this.pv(source.cmf());
        switch (source.pv()) {
            case 21:
                // A boolean becomes 0 or 1 through Convert.ToByte.
                this.SetValue(System.Convert.ToByte(((BoolProperty)(source)).Value));
                break;
            case 1:
                this.SetValue(((FlagValue)(source)).sb());
                break;
            case 22:
                this.SetValue(((CountValue)(source)).afd());
                break;
            case 23:
                this.SetValue(((OffsetValue)(source)).bxw());
                break;
            case 6:
                this.SetValue(((WidthValue)(source)).bdv());
                break;
            case 7:
                this.SetValue(((HeightValue)(source)).btu());
                break;
            case 12:
                this.SetValue(((TimeValue)(source)).td());
                break;
            case 26:
                this.SetValue(((LongValue)(source)).GetValue());
                break;
            case 14:
                this.SetValue(((LengthValue)(source)).afz());
                break;
            case 19:
                this.SetValue(System.Convert.ToInt64(((PointerValue)(source)).vr()));
                break;
            case 16:
                this.SetValue(System.Convert.ToInt64(((ObjectValue)(source)).GetValue()));
                break;
            case 13:
                // The handle is widened through IntPtr. The size below goes through UIntPtr and
                // then ulong, so a size above long.MaxValue wraps to a negative number.
                this.SetValue(((long)((System.IntPtr)(((HandleValue)(source)).tf()))));
                break;
            case 24:
                this.SetValue(((long)((ulong)((System.UIntPtr)(((SizeValue)(source)).bad())))));
                break;
            case 25:
                this.SetValue(((IndexValue)(source)).bsc());
                break;
            case 17:
                this.SetValue(((OrdinalValue)(source)).bdl());
                break;
            // Any kind code not listed above throws ArgumentOutOfRangeException.
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
}
