/*
 * Message box options as single-bit flags that can be combined with bitwise OR.
 */
using System;

namespace JalvaDor.Windows.Contracts.UI.MessageBox {
	[Flags]
	public enum MessageBoxUIOptions {
		None = 0x00000,
		DefaultDesktopOnly = 0x20000,
		RightAlign = 0x80000,
		RtlReading = 0x100000,
		ServiceNotification = 0x200000
	}
}
