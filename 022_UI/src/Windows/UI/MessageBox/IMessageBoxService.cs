/*
 * Declares a message box contract with twelve Show overloads, every one returning a
 * MessageBoxUIResult, plus that result enum. Six overloads take a growing prefix of text, caption,
 * button, icon, default result and options; the other six take the same prefixes after an owner
 * Window.
 */
using System.Windows;

namespace JalvaDor.Windows.Contracts.UI.MessageBox {
	public interface IMessageBoxService {
		MessageBoxUIResult Show(string messageBoxText);
		MessageBoxUIResult Show(string messageBoxText, string caption);

		MessageBoxUIResult Show(Window owner, string messageBoxText);
		MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton button);
		MessageBoxUIResult Show(Window owner, string messageBoxText, string caption);
		MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon);
		MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton button);
		MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon, MessageBoxUIResult defaultResult);
		MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon);
		MessageBoxUIResult Show(string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon, MessageBoxUIResult defaultResult, MessageBoxUIOptions options);
		MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon, MessageBoxUIResult defaultResult);
		MessageBoxUIResult Show(Window owner, string messageBoxText, string caption, MessageBoxUIButton button, MessageBoxUIImage icon, MessageBoxUIResult defaultResult, MessageBoxUIOptions options);
	}

	/// <summary>
	/// None is 0, so it is the default value of an unassigned result; the other values are not
	/// contiguous, so code should not assume a numeric range.
	/// </summary>
	public enum MessageBoxUIResult {
		None = 0x0000,
		OK = 0x0001,
		Cancel = 0x0002,
		Yes = 0x0006,
		No = 0x0007,
		Abort = 0x0008,
		Retry = 0x0009,
		Ignore = 0x000A
	}

}
