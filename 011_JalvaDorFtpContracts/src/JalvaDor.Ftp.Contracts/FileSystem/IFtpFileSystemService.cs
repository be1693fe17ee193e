/*
 * Declares a service that gives, for each project, its FTP file system provider and its context
 * info provider.
 */
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Ftp.Contracts.FileSystem
{
	/// <summary>
	/// Ftp file system service.
	/// </summary>
	public interface IFtpFileSystemService
	{
		IFtpFileSystemProvider GetProvider(IProject project);

		IFileSystemContextInfoProvider GetContextInfoProvider(IProject project);
	}
}
