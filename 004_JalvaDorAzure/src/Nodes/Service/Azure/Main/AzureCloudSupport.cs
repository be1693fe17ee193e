/*
 * Registers one MEF part under both the general and the Azure-specific cloud support contracts;
 * the ID and name come from the string table, and the image is taken from the imported UI service.
 */
using System.ComponentModel.Composition;
using JalvaDor.Azure.Contracts.Support;
using JalvaDor.Azure.Contracts.UI;
using JalvaDor.Contracts.Cloud.Support;

[Export(typeof(IAzureCloudSupportService))]
[Export(typeof(ICloudSupportProvider))]
sealed class AzureCloudSupport : ICloudSupportProvider, IAzureCloudSupportService
{
	#pragma warning disable 649
	[Import]
	IAzureCloudSupportUIService supportUIService;
	#pragma warning restore 649

	public string CloudTypeID => StringLookup.GetString(988784366);

	public string CloudName => StringLookup.GetString(988782866);

	public object CloudImage => supportUIService.CloudImage;
}
