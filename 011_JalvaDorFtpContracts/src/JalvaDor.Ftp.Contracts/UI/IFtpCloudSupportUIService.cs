namespace JalvaDor.Ftp.Contracts.UI
{
	/// <summary>
	/// Ftp cloud support UI service interface.
	/// </summary>
	public interface IFtpCloudSupportUIService
	{
		object CloudImage
		{
			get;
		}
	}
}
