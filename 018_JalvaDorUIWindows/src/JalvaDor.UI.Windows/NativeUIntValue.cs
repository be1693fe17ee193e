/*
 * Holds a UIntPtr as a typed value of kind 24. AssignFrom reads a value out of the source
 * according to the source's kind and converts it, so one value can be filled from another value
 * type. Clone copies the number and the tag, and Content boxes or unboxes the UIntPtr.
 */
using System;

/// <summary>
/// A <see cref="TypedValue"/> of type <see cref="UIntPtr"/>.
/// </summary>
internal sealed class NativeUIntValue : TypedValue
{
    public NativeUIntValue ( ) : base ( 24 ) { }

	public UIntPtr
		GetNativeValue ( )
	{
		return Value_;
	}

	public void
		SetNativeValue ( UIntPtr value )
	{
		Value_ = value;
	}

	#region TypedValue
	public override TypedValue
		Clone ( )
	{
		var
			result = new NativeUIntValue ( );

		result.SetNativeValue ( this.Value_ );
		result.SetTag ( this.GetTag ( ) );

		return result;
	}

	public override object
		Content
	{
		get { return GetNativeValue ( ); }
		// Unboxing needs a boxed UIntPtr; any other type throws InvalidCastException, and null
		// throws NullReferenceException.
		set { SetNativeValue ( ( UIntPtr ) value ); }
	}

	public override TypedValue
		AssignFrom ( TypedValue source )
	{
		// The tag is taken before the switch, so an unsupported kind still overwrites it before
		// the exception.
		this.SetTag ( source.GetTag ( ) );

		// Kinds 1 and 7 go through UInt32 before the cast; kinds 23, 26, 25 and 17 go through
		// UInt64; kinds 12, 14 and 16 cast the returned value directly.
		switch ( source.GetKind ( ) )
		{
			case 24:
				SetNativeValue ( ( ( NativeUIntValue ) source ).GetNativeValue ( ) );
				break;

			case 1:
				SetNativeValue ( ( UIntPtr ) ( UInt32 ) ( ( BooleanValue2 ) source ).GetValue ( ) );
				break;

			case 23:
				SetNativeValue ( ( UIntPtr ) ( UInt64 ) ( ( Int32Value ) source ).Value );
				break;

			case 7:
				SetNativeValue ( ( UIntPtr ) ( UInt32 ) ( ( FloatValue ) source ).GetValue ( ) );
				break;

			case 12:
				SetNativeValue ( ( UIntPtr ) ( ( DoubleValue ) source ).GetValue ( ) );
				break;

			case 26:
				SetNativeValue ( ( UIntPtr ) ( UInt64 ) ( ( DoubleValue2 ) source ).GetValue ( ) );
				break;

			case 14:
				SetNativeValue ( ( UIntPtr ) ( ( ULongVariant ) source ).GetValue ( ) );
				break;

			case 16:
				SetNativeValue ( ( UIntPtr ) ( ( BooleanValue ) source ).GetValue ( ) );
				break;

			case 25:
				SetNativeValue ( ( UIntPtr ) ( UInt64 ) ( ( CharValue ) source ).GetValue ( ) );
				break;

			case 19:
				// Kind 19 boxes the value and lets Convert.ToUInt64 convert it, which throws if
				// the value cannot be turned into a UInt64.
				SetNativeValue ( new UIntPtr ( Convert.ToUInt64 ( ( object ) ( ( ConvertibleValue ) source ).GetValue ( ) ) ) );
				break;

			case 17:
				SetNativeValue ( ( UIntPtr ) ( UInt64 ) ( ( DecimalValue ) source ).GetValue ( ) );
				break;

			default:
				// Any kind not listed here throws.
				throw new System.ArgumentOutOfRangeException ( );
		}

		return this;
	}
	#endregion

	#region fields
	private UIntPtr			Value_;
	#endregion
}
