namespace JalvaDor.Google.Contracts.UI 
{
	/// <summary>
	/// Provides methods to obtain UI elements that implementing plugins 
	/// can use with Google Cloud support operations.
	/// </summary>
	public interface IGoogleCloudSupportUiService
	{
		/// <summary>
		/// Gets an image that represents the "Google Cloud" service.
		/// </summary>
		/// <remarks>
		/// You may use the returned object but you could also use your own object
		/// instead as long as you provide its name to the CloudExplorer's connection provider.
		/// </remarks>
		/// <value>
		/// The cloud image.
		/// </value>
		object CloudImage { get; }
	}
}
