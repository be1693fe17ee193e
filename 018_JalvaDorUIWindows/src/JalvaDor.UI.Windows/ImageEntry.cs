/// <summary>
/// An image together with its path.
/// </summary>
internal sealed class ImageEntry
{
    #region properties

    /// <summary>
    /// The image.
    /// </summary>
    public object                    PathImage
    {
        get { return PathImage_; }
        set { PathImage_ = value; }
    }

    /// <summary>
    /// The path.
    /// </summary>
    public string                   Path
    {
        get { return Path_; }
        set { Path_ = value; }
    }
    #endregion

    #region fields

    object             PathImage_;
    string             Path_;

    #endregion
}
