namespace JalvaDor.Azure.Contracts.Ui
{
	public interface IAzureFileSystemUiService
    {
		/// <summary>
		/// Gets the container small image - the small image associated with Azure
		/// blob containers.
		/// </summary>
		/// <value>The container small image.</value>
		object ContainerSmallImage
		{
			get;
		}
	}
}
