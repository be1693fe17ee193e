/*
 * Message box icons; several names share one value, so they are interchangeable.
 */
namespace JalvaDor.Windows.Contracts.UI.MessageBox {
	public enum MessageBoxUIImage {
		None = 0x00,
		Error = 0x10,
		Hand = 0x10,
		Stop = 0x10,
		Question = 0x20,
		Exclamation = 0x30,
		Warning = 0x30,
		Information = 0x40,
		Asterisk = 0x40
	}
}
