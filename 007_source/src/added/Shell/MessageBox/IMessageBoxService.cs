// Missing from the first commit: the core message box, written from its implementer (018 MessageBoxAdapter) and callers.
namespace JalvaDor.Contracts.Shell.MessageBox
{
    public interface IMessageBoxService
    {
        MessageBoxResult Show(string messageBoxText);
        MessageBoxResult Show(string messageBoxText, string caption);
        MessageBoxResult Show(object owner, string messageBoxText);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons);
        MessageBoxResult Show(object owner, string messageBoxText, string caption);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon);
        MessageBoxResult Show(object owner, string messageBoxText, string caption, MessageBoxButton buttons);
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult);
        MessageBoxResult Show(object owner, string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon);
        MessageBoxResult Show(object owner, string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult);
    }

    // The values of 022's MessageBoxUIButton and MessageBoxUIImage, to which 018's MessageBoxMapper maps them (Warning is Exclamation).
    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4, RetryCancel = 5 }

    public enum MessageBoxImage { None = 0x00, Error = 0x10, Question = 0x20, Warning = 0x30, Exclamation = 0x30, Information = 0x40 }

    public enum MessageBoxResult { None, OK, Cancel, Yes, No }
}
