namespace JalvaDor.Google.Contracts.Authentication 
{
	using JalvaDor.Contracts.UI;
	
	/// <summary>
	/// Provides methods to obtain UI in the case where the implementing
	/// plugin needs the user to allow the plugin access to authenticate
	/// on the user's behalf by the OAuth 2.0 user authorization process.
	/// </summary>
	public interface IGoogleOAuthUserAuthorizationRequestUIService
	{
		/// <summary>
		/// Shows UI to obtain user authorization to access the Google Cloud Services.
		/// </summary>
		/// <param name="parameters">Specifies the parameters to use to obtain user authorization.</param>
		/// <remarks>
		/// This method is done modelessly.
		/// </remarks>
		void ShowRequestAuthorizationUi( GoogleOAuthUserAuthorizationRequestParameters parameters );
	}
}
