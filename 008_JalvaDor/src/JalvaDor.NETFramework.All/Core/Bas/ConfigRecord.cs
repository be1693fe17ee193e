/// <summary>
/// Carries a flags byte, an integer level and a child ByteSourceBase as plain settable properties.
/// Nothing is checked or derived, so any value, including a null child, is kept as given.
/// </summary>
internal sealed class ConfigRecord
{
    private byte flags;
    private int level;
    private ByteSourceBase child;
    public byte Flags
    {
        get
        {
            return flags;
        }
        set
        {
            flags = value;
        }
    }
    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
        }
    }
    public ByteSourceBase Child
    {
        get
        {
            return child;
        }
        set
        {
            child = value;
        }
    }
}
