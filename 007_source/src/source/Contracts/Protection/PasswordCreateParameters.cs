using System;
using System.Security;

namespace JalvaDor.Contracts.Protection
{
	public class PasswordCreateParameters
	{
		/// <summary>
		/// Owner for the dialog shown.
		/// </summary>
		public object DialogOwner
		{
			get;
			set;
		}

		/// <summary>
		/// A title override to show in the dialog.
		/// </summary>
		public string TitleOverride
		{
			get;
			set;
		}

		/// <summary>
		/// An invitation line to show to the user
		/// asking to enter a new password.
		/// </summary>
		public string InvitationText
		{
			get;
			set;
		}

		/// <summary>
		/// If true, the user is prompted to enter
		/// the old password before changing it to
		/// a new password.
		/// </summary>
		public bool IsChangingPassword
		{
			get;
			set;
		}

		/// <summary>
		/// Function to check if the token matches what is
		/// expected. OldPasswordVerifier() should return
		/// true if and only if the token matches.
		/// </summary>
		public Func< SecureString , bool > OldPasswordVerifier
		{
			get;
			set;
		}

		/// <summary>
		/// If true, shows a password strength indicator.
		/// </summary>
		public bool EnableStrengthIndicator
		{
			get;
			set;
		}

		/// <summary>
		/// By default the UI asks the user to repeat the
		/// same password during change or create. If this
		/// flag is set to true, this behavior is turned off.
		/// </summary>
		public bool DisableConfirmation
		{
			get;
			set;
		}

		/// <summary>
		/// Specifies the minimum length of the password.
		/// </summary>
		public int? MinPasswordLength
		{
			get;
			set;
		}

		/// <summary>
		/// Specifies the maximum length of the password.
		/// </summary>
		public int? MaxPasswordLength
		{
			get;
			set;
		}

		/// <summary>
		/// Password provided for the API mode.
		/// </summary>
		public SecureString NewPassword
		{
			get;
			set;
		}
	}
}
