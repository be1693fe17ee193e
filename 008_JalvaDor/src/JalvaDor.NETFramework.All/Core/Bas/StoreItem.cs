/// <summary>
/// Holds a configuration record, a label and an enabled flag, settable through plain properties.
/// </summary>
internal sealed class StoreItem : ByteSourceBase
{
    private ConfigRecord record;
    private string label;
    private bool enabled;
    public ConfigRecord Record
    {
        get
        {
            return record;
        }
        set
        {
            record = value;
        }
    }
    public string Label
    {
        get
        {
            return label;
        }
        set
        {
            label = value;
        }
    }
    public bool Enabled
    {
        get
        {
            return enabled;
        }
        set
        {
            enabled = value;
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override byte ComputeByte()
    {
        // Returns 1 whatever the record, label or flag hold.
        return 1;
    }
}
