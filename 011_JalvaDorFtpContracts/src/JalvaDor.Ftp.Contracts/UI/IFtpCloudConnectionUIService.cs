namespace JalvaDor.Ftp.Contracts.UI
{
	/// <summary>
	/// Ftp cloud connection UI service interface.
	/// </summary>
	public interface IFtpCloudConnectionUIService
	{
		object CloudExplorerConnectionImage
		{
			get;
		}

		string CloudExplorerConnectionIconReference
		{
			get;
		}
	}
}
