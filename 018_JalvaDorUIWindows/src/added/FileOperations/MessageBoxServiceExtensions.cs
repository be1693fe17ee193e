// Missing from the first commit: the message box calls the pending-operation window (JobProgressDialog.cs) makes with a main
// line (specificTitle) above the message, over the 022 IMessageBoxService that has no such overloads.
using System.Windows;
using JalvaDor.Windows.Contracts.UI.MessageBox;

namespace JalvaDor.UI.Windows.Presentation.Windows
{
    internal static class MessageBoxServiceExtensions
    {
        /// <summary>Shows an error message under its main line.</summary>
        public static MessageBoxUIResult Show(this IMessageBoxService service, Window owner, string message, string caption, string specificTitle)
        {
            return service.Show(owner, Compose(specificTitle, message), caption, MessageBoxUIButton.OK, MessageBoxUIImage.Error);
        }

        /// <summary>Asks a yes/no question (the main line) about a message; true when the answer is yes.</summary>
        public static bool ConfirmSecondary(this IMessageBoxService service, Window owner, string message, string caption, string specificTitle)
        {
            return service.Show(owner, Compose(specificTitle, message), caption, MessageBoxUIButton.YesNo, MessageBoxUIImage.Warning) == MessageBoxUIResult.Yes;
        }

        private static string Compose(string specificTitle, string message)
        {
            return string.IsNullOrEmpty(specificTitle) ? message : specificTitle + "\n\n" + message;
        }
    }
}
