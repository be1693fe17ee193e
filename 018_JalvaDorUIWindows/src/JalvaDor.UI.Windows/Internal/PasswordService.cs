/*
 * Shows the password create/edit and password entry dialogs through the shell service, and
 * compares two SecureString values. Each dialog call composes a new PasswordProvider inside the
 * delegate passed to the shell's Invoke. It then reports success by whether the provider filled in
 * the password on the parameters object. ComparePasswords copies both secrets into plain char
 * arrays only for the comparison and overwrites them afterwards.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Security;
using JalvaDor.Contracts.Protection;
using JalvaDor.Contracts.Shell;

namespace App.Shell
{
	[Export(typeof(IPasswordService))]
	internal sealed class PasswordService : IPasswordService
	{
		#region Constructors

		public PasswordService()
		{
		}

		#endregion

		#region Private Default Payload

		[Import]
		private Lazy<IShellService> _shellServiceCell;

		[Import]
		private Lazy<JalvaDor.Contracts.ComponentModel.Composition.IComponentCompositionService> _componentCompositionServiceCell;

		#endregion

		#region IPasswordService Members

		public bool ShowCreateOrEditPasswordUI(PasswordCreateParameters parameters)
		{
			_shellServiceCell.Value.Invoke(delegate()
			{
				PasswordProvider passwordProvider = new PasswordProvider();
				_componentCompositionServiceCell.Value.SatisfyImportsOnce(passwordProvider);
				passwordProvider.CreateOrEditPassword(parameters);
			});

			// Success means the provider stored a new password on the parameters; a null after
			// Invoke returns is reported as false.
			return parameters.NewPassword != null;
		}

		public bool ShowProvidePasswordUI(PasswordProvideParameters parameters)
		{
			_shellServiceCell.Value.Invoke(delegate()
			{
				PasswordProvider passwordProvider = new PasswordProvider();
				_componentCompositionServiceCell.Value.SatisfyImportsOnce(passwordProvider);
				passwordProvider.VerifyPassword(parameters);
			});

			return parameters.Password != null;
		}

		public bool ComparePasswords(SecureString first, SecureString second)
		{
			// If exactly one argument is null they are unequal; if both are null they are equal,
			// which the next branch handles.
			if ((first == null) != (second == null))
				return false;

			if (first == null)
			{
				Debug.Assert(second == null);
				return true;
			}
			Debug.Assert(second != null);

			// Different lengths can't match, so no plaintext copy is made at all.
			if (first.Length != second.Length)
				return false;

			char[] firstCharArray = GetCharArray(first);
			char[] secondCharArray = GetCharArray(second);

			bool areIdentical = true;
			// Stops at the first differing char: for "abc" and "abd" the loop ends at index 2 with
			// false.
			for (int i = 0; i < first.Length; i++)
			{
				if (firstCharArray[i] != secondCharArray[i])
				{
					areIdentical = false;
					break;
				}
			}

			// Both copies are overwritten before returning, whether or not they matched.
			ZeroCharArray(firstCharArray);
			ZeroCharArray(secondCharArray);

			return areIdentical;
		}

		private static char[] GetCharArray(SecureString @string)
		{
			Debug.Assert(@string != null);

			char[] charArray = new char[@string.Length];

			IntPtr pointer = IntPtr.Zero;
			try
			{
				// SecureStringToBSTR decrypts into unmanaged memory, and Copy takes exactly Length
				// chars from it. The finally block zeroes and frees that buffer even if Copy
				// throws, and is guarded because pointer stays Zero if the conversion itself
				// failed.
				pointer = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(@string);
				System.Runtime.InteropServices.Marshal.Copy(pointer, charArray, 0, @string.Length);
			}
			finally
			{
				if (pointer != IntPtr.Zero)
					System.Runtime.InteropServices.Marshal.ZeroFreeBSTR(pointer);
			}

			return charArray;
		}

		private static void ZeroCharArray(char[] charArray)
		{
			if (charArray == null)
				return;

			// Writes the character '0' into every slot so the copied password chars no longer
			// remain in the array.
			for (int i = 0; i < charArray.Length; i++)
				charArray[i] = '0';
		}

		#endregion
	}
}
