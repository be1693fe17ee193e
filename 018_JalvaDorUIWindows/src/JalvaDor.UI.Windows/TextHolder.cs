/// <summary>
/// A data context class holding a text.
/// </summary>
internal sealed class TextHolder
{
    #region properties

    /// <summary>
    /// Text.
    /// </summary>
    public string
        GetText ()
    {
        return Text_;
    }

    public void
        SetText ( string value )
    {
        Text_ = value;
    }

    public override string
        ToString ()
    {
        return GetText ();
    }
    #endregion
    #region fields
    string                  Text_;

    #endregion
}
