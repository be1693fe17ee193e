/*
 * Wraps a MethodBase reference as a typed value of kind 15. Content, AssignFrom and Clone all pass
 * along the same reference and tag.
 */
using System.Reflection; 

/// <summary>
/// A <see cref="TypedValue"/> of type <see cref="MethodBase"/>.
/// </summary>
internal sealed class MethodBaseValue : TypedValue
{
	public MethodBaseValue ( ) : base ( 15 ) { }

	public MethodBase
		GetMethod ( )
	{
		return Method_;
	}

	public void
		SetMethod ( MethodBase value )
	{
		Method_ = value;
	}

	public nint
		GetFunctionPointer ( )
	{
		// Requires a method to have been set; with none, reading MethodHandle throws
		// NullReferenceException.
		return GetMethod ( ).MethodHandle.GetFunctionPointer ( );
	}

	#region TypedValue
	public override object
		Content
	{
		get { return GetMethod ( ); }
		set { SetMethod ( ( MethodBase ) value ); }
	}

	public override TypedValue
		AssignFrom ( TypedValue source )
	{
		// The tag is copied before the kind check, so a source of another kind overwrites the tag
		// and then throws.
		SetTag ( source.GetTag ( ) );

		switch ( source.GetKind ( ) )
		{
			case 15:
				SetMethod ( ( ( MethodBaseValue ) source ).GetMethod ( ) );
				break;

			default:
				throw new System.ArgumentOutOfRangeException ( );
		}
		return this;
	}

	public override TypedValue
		Clone ( )
	{
		var
			result = new MethodBaseValue ( );

		// The clone shares the same MethodBase object with this value.
		result.SetMethod ( this.Method_ );
		result.SetTag ( this.GetTag ( ) );

		return result;
	}
	#endregion

	#region fields
	private MethodBase		Method_;
	#endregion
}
