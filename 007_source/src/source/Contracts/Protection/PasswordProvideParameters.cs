using System.Security;

namespace JalvaDor.Contracts.Protection
{
	public class PasswordProvideParameters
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
		/// asking to enter a password for an existing
		/// object.
		/// </summary>
		public string InvitationText
		{
			get;
			set;
		}

		/// <summary>
		/// Offers a password that was presumably saved during
		/// a previous login attempt and asks the user to confirm
		/// the use of that instead of entering a new password.
		/// </summary>
		public string UseProvidedPasswordOfferingText
		{
			get;
			set;
		}

		public bool UseProvidedPassword
		{
			get;
			set;
		}

		public bool ShowRememberPasswordOption
		{
			get;
			set;
		}

		/// <summary>
		/// If this setting is true, the UI will configure the
		/// RememberPassword checkbox initially as checked
		/// regardless of what the user's preference is.
		/// This is an outbound parameter from the caller's
		/// perspective.
		/// </summary>
		public bool RememberPassword
		{
			get;
			set;
		}

		/// <summary>
		/// Password provided for the API mode.
		/// </summary>
		public SecureString Password
		{
			get;
			set;
		}
	}
}
