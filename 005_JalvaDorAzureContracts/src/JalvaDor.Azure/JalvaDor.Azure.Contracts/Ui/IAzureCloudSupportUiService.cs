namespace JalvaDor.Azure.Contracts.Ui
{
	public interface IAzureCloudSupportUiService
    {
		/// <summary>
		/// Image of the cloud, for example, for use in About dialog.
		/// </summary>
		object CloudImage
		{
			get;
		}
	}
}
