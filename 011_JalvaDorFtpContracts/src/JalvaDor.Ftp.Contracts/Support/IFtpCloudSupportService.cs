using JalvaDor.Contracts.Cloud;

namespace JalvaDor.Ftp.Contracts.Support
{
	/// <summary>
	/// Ftp cloud support service interface.
	/// </summary>
	public interface IFtpCloudSupportService
	{
		/// <summary>
		/// Gets the cloud type identifier.
		/// </summary>
		/// <value>The cloud type identifier.</value>
		string CloudTypeID
		{
			get;
		}
	}
}
