using System;

/// <summary>
/// A <see cref="TypedValue"/> whose value cannot be read or written.
/// </summary>
internal abstract class UnsupportedValue : TypedValue
{
    public UnsupportedValue ( int typeId ) : base ( typeId ) { }

    #region TypedValue

    public override object
        GetValue ( )
    {
        throw new InvalidOperationException ( );
    }

    public override void
        SetValue ( object value )
    {
        throw new InvalidOperationException ( );
    }
    #endregion
}
