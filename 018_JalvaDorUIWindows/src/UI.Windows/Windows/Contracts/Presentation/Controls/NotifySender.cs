/// <summary>
/// Supplies 500 as both the minimum duration and the delay in milliseconds for a waitable window.
/// </summary>
internal abstract class ItemLimitedGridBase : WaitableWindow
{
    protected ItemLimitedGridBase()
    {
    }

    protected override int GetMinimumDuration()
    {
        return 500;
    }

    protected override int GetDelayMilliseconds()
    {
        return 500;
    }
}
