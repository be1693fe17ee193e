using System;

/// <summary>
/// A <see cref="TypedValue"/> whose value cannot be read or written.
/// </summary>
internal abstract class UnsupportedValue : TypedValue
{
    public UnsupportedValue ( int typeId ) : base ( typeId ) { }

    #region TypedValue

    public override object
        Content
    {
        get { throw new InvalidOperationException ( ); }
        set { throw new InvalidOperationException ( ); }
    }
    #endregion
}
