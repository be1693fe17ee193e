/*
 * Exposes FTP as a cloud type through MEF under two interfaces; its ID and display name are fixed,
 * and its image comes from the imported UI service.
 */
#region Imports

using System.ComponentModel.Composition;
using JalvaDor.Contracts.Cloud.Support;
using JalvaDor.Ftp.Contracts.Support;
using JalvaDor.Ftp.Contracts.UI;

#endregion

[Export(typeof(IFtpCloudSupportService))]
[Export(typeof(ICloudSupportProvider))]
sealed class FtpCloudSupport : ICloudSupportProvider, IFtpCloudSupportService
{
	[Import]
	private IFtpCloudSupportUIService _supportUIProvider;

	public string CloudTypeID
	{
		get
		{
			return "FTP";
		}
	}

	public string CloudName
	{
		get
		{
			return "FTP";
		}
	}

	public object CloudImage
	{
		get
		{
			// Relies on MEF having filled _supportUIProvider during composition.
			return _supportUIProvider.CloudImage;
		}
	}
}
