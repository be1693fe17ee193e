/*
 * Holds the clipboard agent that currently has focus.
 */
namespace JalvaDor.Contracts.Shell.Clipboard
{
    public interface IClipboardSupportService
    {
        IClipboardSupportAgent FocusedAgent { get; set; }
    }
}
