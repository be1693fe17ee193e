namespace JalvaDor.UI.Windows.Utilities.Native.Constants
{
    public enum GetWindowCmd : uint
    {
        GW_HWNDNEXT = 2
    }
}
