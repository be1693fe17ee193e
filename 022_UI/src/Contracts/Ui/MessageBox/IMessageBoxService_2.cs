/*
 * Declares a message box service whose Show overloads copy the shape of the .NET MessageBox.Show
 * methods but use the project's own button, image, result and options types. Every overload
 * returns a MessageBoxUIResult, and the overloads that take a Window also name an owner window.
 */
using System.Windows;

namespace JalvaDor.Windows.Contracts.Ui.MessageBox
{
    /// <summary>
    /// Provides the UI for displaying confirmation messages.
    /// </summary>
    public interface IMessageBoxService
    {
        //
        // replace .NET MessageBox.Show methods ...
        //

        MessageBoxUIResult Show(string messageBoxText);
        MessageBoxUIResult Show(string messageBoxText, string caption);
        /// <summary>
        /// The overloads are ordered by parameter count. At each count from two to six there is one
        /// version without an owner Window and one with it.
        /// </summary>
        MessageBoxUIResult Show(Window owner, string messageBoxText);
        MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton button);
        MessageBoxUIResult Show(Window owner, string messageBoxText, string caption);
        MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon);
        MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton button);
        MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon, MessageBoxUIResult defaultResult);
        MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon);
        MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon, MessageBoxUIResult defaultResult, MessageBoxUIOptions options);
        MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon, MessageBoxUIResult defaultResult);
        /// <summary>
        /// This overload's parameter list holds every parameter of each other overload.
        /// </summary>
        MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon, MessageBoxUIResult defaultResult, MessageBoxUIOptions options);
    }
}
