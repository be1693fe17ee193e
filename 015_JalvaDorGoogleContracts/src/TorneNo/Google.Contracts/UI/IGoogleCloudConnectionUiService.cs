namespace JalvaDor.Google.Contracts.UI 
{
	/// <summary>
	/// Provides methods to obtain UI elements that implementing plugins 
	/// can use in operations that deal with connections to Google Cloud Services.
	/// </summary>
	public interface IGoogleCloudConnectionUiService
	{
		/// <summary>
		/// Gets an image that represents a connection to Google Cloud Services in the CloudExplorer's UI.
		/// </summary>
		/// <remarks>
		/// You may use the returned object but you could also use your own object
		/// instead as long as you provide its name to the CloudExplorer's connection provider.
		/// </remarks>
		/// <value>
		/// The image that represents a connection to Google Cloud Services in the CloudExplorer's UI.
		/// </value>
		object CloudExplorerConnectionImage { get; }

		/// <summary>
		/// Gets an image that represents the storage account in the CloudExplorer's UI.
		/// </summary>
		/// <remarks>
		/// You may use the returned object but you could also use your own object
		/// instead as long as you provide its name to the CloudExplorer's connection provider.
		/// </remarks>
		/// <value>
		/// The image that represents the blob storage in the CloudExplorer's UI.
		/// </value>
		object CloudExplorerBlobStorageImage { get; }
	}
}
