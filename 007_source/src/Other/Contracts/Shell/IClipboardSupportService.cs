namespace JalvaDor.Contracts.Shell
{
    public interface IClipboardSupportService
    {
        IClipboardSupportAgent FocusedAgent { get; set; }
    }
}
