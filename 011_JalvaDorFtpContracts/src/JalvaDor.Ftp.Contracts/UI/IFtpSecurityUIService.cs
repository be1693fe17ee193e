/*
 * Declares three security prompts: SSL verification, SSL request handling and SFTP authentication
 * request.
 */
using Rebex.Net;

namespace JalvaDor.Ftp.Contracts.UI
{
	public interface IFtpSecurityUIService
	{
		void ShowFtpSslVerifierUI(FtpSslVerifierUIArgs args);

		void ShowFtpSslRequestHandlerUI(FtpRequestHandlerUIArgs args);

		void ShowSftpAuthRequestUI(SshAuthenticationRequestEventArgs args);
	}
}
