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

    public enum MessageBoxButton { OK, OKCancel, YesNoCancel, YesNo, RetryCancel }

    public enum MessageBoxImage { None, Error, Question, Warning, Exclamation, Information }

    public enum MessageBoxResult { None, OK, Cancel, Yes, No }
}
