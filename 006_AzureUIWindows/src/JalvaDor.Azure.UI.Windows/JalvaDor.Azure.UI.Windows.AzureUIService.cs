/*
 * Exports, through MEF, the file-system UI service, which returns separate ResourceStrings bitmaps
 * for the small and large container images and fetches them on each read.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.UI;

[Export(typeof(IAzureFileSystemUIService))]
internal sealed class AzureFileSystemUIService : IAzureFileSystemUIService
{
	#region IAzureFileSystemUIService

	public object ContainerSmallImage
	{
		get { return ResourceStrings.GetBitmapFour(); }
	}

	public object ContainerLargeImage
	{
		get { return ResourceStrings.GetBitmapThree(); }
	}

	#endregion
}
