namespace JalvaDor.Google.Contracts.PublicLink 
{
	using JalvaDor.Contracts.UI;

	/// <summary>
	/// Provides methods to display UI for administrating public links.
	/// </summary>
	public interface IGooglePublicLinkUiService
	{
		/// <summary>
		/// Shows UI to allow the user to administer the public links.
		/// </summary>
		/// <param name="configuration">The configuration that specifies how the UI operates.</param>
		/// <remarks>
		/// This method is done modelessly.
		/// </remarks>
		void ShowPublicLinkUi( GooglePublicLinkRetrievalConfiguration configuration );
	}
}
