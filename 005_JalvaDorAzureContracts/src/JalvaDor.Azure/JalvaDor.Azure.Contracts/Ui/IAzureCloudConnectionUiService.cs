namespace JalvaDor.Azure.Contracts.Ui
{
	public interface IAzureCloudConnectionUiService
    {
		/// <summary>
		/// The cloud explorer connection image.
		/// </summary>
		object CloudExplorerConnectionImage
		{
			get;
		}

		/// <summary>
		/// The cloud explorer blob storage image.
		/// </summary>
		object CloudExplorerBlobStorageImage
		{
			get;
		}
	}
}
