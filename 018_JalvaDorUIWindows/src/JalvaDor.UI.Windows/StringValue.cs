/// <summary>
/// A <see cref="TypedValue"/> of type <see cref="string"/>.
/// </summary>
internal sealed class StringValue : TypedValue
{
    /// <summary>
    /// Passes kind 0 to the base; AssignFrom copies directly from sources of that same kind.
    /// </summary>
    public StringValue ( ) : base ( 0 ) { }

    public string
        GetStringValue ( )
    {
        return Value_;
    }

    public void
        SetStringValue ( string value )
    {
        Value_ = value;
    }

    #region TypedValue
    public override object
        Content
    {
        get { return GetStringValue ( ); }
        set { SetStringValue ( ( string ) value ); }
    }

    public override TypedValue
        AssignFrom ( TypedValue source )
    {
        // The tag is copied before the switch, so a source of an unsupported kind still overwrites
        // the tag before the exception is thrown.
        SetTag ( source.GetTag ( ) );

        switch ( source.GetKind ( ) )
        {
            case 0:
                SetStringValue ( ( ( StringValue ) source ).GetStringValue ( ) );
                break;

            case 16:
                // A kind 16 source has its value cast straight to string.
                SetStringValue ( ( string ) ( ( BooleanValue ) source ).GetValue ( ) );
                break;

            default:
                throw new System.ArgumentOutOfRangeException ( );
        }
        return this;
    }

    public override TypedValue
        Clone ( )
    {
        StringValue
            result = new StringValue ( );

        // The clone gets the same string reference and the same tag.
        result.SetStringValue ( Value_ );
        result.SetTag ( GetTag ( ) );

        return result;
    }
    #endregion

    #region fields
    private string          Value_;
    #endregion
}
