/*
 * Exports, through MEF, the cloud-support UI service, whose single property returns a bitmap
 * fetched from ResourceStrings on each read.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.UI;

[Export(typeof(IAzureCloudSupportUIService))]
internal sealed class AzureCloudSupportUIService : IAzureCloudSupportUIService
{
	#region IAzureCloudSupportUIService

	public object CloudImage
	{
		get { return ResourceStrings.GetBitmapSix(); }
	}

	#endregion
}
