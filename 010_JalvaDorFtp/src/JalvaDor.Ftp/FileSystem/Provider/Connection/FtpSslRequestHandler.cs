/*
 * Chooses a client certificate when a TLS server asks for one. Answers are cached in a static
 * table that all instances share, keyed by the hash of the server's leaf certificate; a cached
 * null means the user accepted without choosing a certificate. On a cache miss, the personal store
 * is searched for time-valid client-authentication certificates with private keys, filtered by the
 * server's acceptable CAs when it lists any. If no certificate is found, null is returned without
 * prompting. Only accepted choices are cached, so a declined prompt appears again on the next
 * request.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections;
using Rebex.Security.Certificates;
using Rebex.Net;
using JalvaDor.Ftp.Contracts.UI;

namespace FtpConnections
{
	/// <summary>
	/// WARNING: This handler does not try to match a server name using the client certificate.
	/// </summary>
	[Export]
	sealed class SslCertificateRequestHandler : ICertificateRequestHandler
	{
		[Import]
		IFtpSecurityUIService securityService;

		static Hashtable acceptedChains = new Hashtable ();

		static object syncRoot = new object ();

		public CertificateChain Request (TlsSocket socket, DistinguishedName[] acceptableCAs)
		{
			string hash = BitConverter.ToString (socket.ServerCertificate.LeafCertificate.GetCertHash ());

			lock (syncRoot) {
				if (acceptedChains.Contains (hash))
					return acceptedChains [hash] as CertificateChain;
			}

			var store = new CertificateStore ("My");
			Certificate[] certificates;
			if (acceptableCAs.Length != 0)
				certificates = store.FindCertificates (acceptableCAs, CertificateFindOptions.IsTimeValid | CertificateFindOptions.HasPrivateKey | CertificateFindOptions.ClientAuthentication);
			else
				certificates = store.FindCertificates (CertificateFindOptions.IsTimeValid | CertificateFindOptions.HasPrivateKey | CertificateFindOptions.ClientAuthentication);

			if (certificates.Length == 0)
				return null;

			var inputArgs = new FtpRequestHandlerUIArgs { InputCertificates = certificates };
			securityService.ShowFtpSslRequestHandlerUI (inputArgs);

			if (inputArgs.Accepted) {
				CertificateChain chain = null;
				if (inputArgs.Certificate != null)
					chain = CertificateChain.BuildFrom (inputArgs.Certificate);

				lock (syncRoot) {
					acceptedChains [hash] = chain;
				}

				return chain;
			}

			return null;
		}
	}
}
