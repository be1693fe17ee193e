/*
 * Button choices for message boxes, each with an explicit, distinct numeric value.
 */
namespace JalvaDor.Windows.Contracts.UI.MessageBox {
	public enum MessageBoxUIButton {
		OK = 0x0000,
		OKCancel = 0x0001,
		YesNoCancel = 0x0003,
		YesNo = 0x0004,
		RetryCancel = 0x0005,
		AbortRetryIgnore = 0x0006,
		YesNoCancelable = 0x0007
	}
}
