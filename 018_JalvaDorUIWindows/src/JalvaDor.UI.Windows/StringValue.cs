/// <summary>
/// A <see cref="TypedValue"/> of type <see cref="string"/>.
/// </summary>
internal sealed class StringValue : TypedValue
{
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
        GetValue ( )
    {
        return GetStringValue ( );
    }

    public override void
        SetValue ( object value )
    {
        SetStringValue ( ( string ) value );
    }

    public override TypedValue
        CopyFrom ( TypedValue source )
    {
        SetTypeId ( source.GetTypeId ( ) );

        switch ( source.GetKind ( ) )
        {
            case 0:
                SetStringValue ( ( ( StringValue ) source ).GetStringValue ( ) );
                break;

            case 16:
                SetStringValue ( ( string ) ( ( BooleanValue ) source ).GetBoxedValue ( ) );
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

        result.SetStringValue ( Value_ );
        result.SetTypeId ( GetTypeId ( ) );

        return result;
    }
    #endregion

    #region fields
    private string          Value_;
    #endregion
}
