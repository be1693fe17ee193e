/*
 * Clipboard abilities of a component: each Can flag pairs with the copy, cut or paste command of
 * the same name.
 */
namespace JalvaDor.Contracts.Shell.Clipboard
{
    public interface IClipboardSupportAgent
    {
        bool CanCopyToClipboard { get; }
        bool CanCutToClipboard { get; }
        bool CanPasteFromClipboard { get; }
        void CopyToClipboard();
        void CutToClipboard();
        void PasteFromClipboard();
    }
}
