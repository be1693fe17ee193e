/*
 * Declares a file system provider contract that also hands out Rebex FTP clients and creates,
 * deletes and moves remote nodes by ID.
 */
using JalvaDor.Contracts.Files.FileSystem;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using Rebex.Net;

namespace JalvaDor.Ftp.Contracts.FileSystem
{
	/// <summary>
	/// Ftp file system provider.
	/// </summary>
	public interface IFtpFileSystemProvider : IFileSystemProvider
	{
		IFtp AquireClient();

		/// <summary>
		/// Counterpart of AquireClient; the forget flag defaults to false.
		/// </summary>
		void RevokeClient(IFtp client, bool forget = false);

		string CreateDirectory(string nodeID);

		void Delete(string nodeID);

		void Move(string sourceID, string targetID);
	}
}
