// Added: the FTPS server-certificate check the connection pool hooks to Ftp.ValidatingCertificate, lost from the first
// commit. A certificate the system trusts is accepted; any other goes to the security UI (IFtpSecurityUIService),
// which accepts or refuses it and may add its issuer to the trusted authorities.
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using JalvaDor.Ftp.Contracts.UI;
using Rebex.Net;

namespace FtpConnections
{
    [Export]
    sealed class FtpCertificateValidator
    {
        [Import]
        IFtpSecurityUIService securityUIService;

        public void ValidateCertificate(object sender, SslCertificateValidationEventArgs e)
        {
            if (e.PolicyErrors == SslPolicyErrors.None)
            {
                e.Accept();
                return;
            }

            var certificate = e.Certificate;
            var args = new FtpSslVerifierUIArgs
            {
                Hostname = e.ServerName,
                Subject = certificate.Subject,
                Issuer = certificate.Issuer,
                ValidFrom = certificate.NotBefore.ToString(CultureInfo.CurrentCulture),
                ValidTo = certificate.NotAfter.ToString(CultureInfo.CurrentCulture),
                Problem = GetProblem(e.PolicyErrors),
                ShowAddIssuerToTrustedCaStoreButton = (e.PolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0
            };

            securityUIService.ShowFtpSslVerifierUI(args);

            if (!args.Accepted)
            {
                e.Reject();
                return;
            }

            if (args.AddIssuerCertificateAuthothorityToTrustedCaStore && e.Chain != null && e.Chain.ChainElements.Count > 0)
            {
                var issuer = e.Chain.ChainElements[e.Chain.ChainElements.Count - 1].Certificate;
                var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                try
                {
                    store.Add(issuer);
                }
                finally
                {
                    store.Close();
                }
            }

            e.Accept();
        }

        static string GetProblem(SslPolicyErrors errors)
        {
            if ((errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                return "The certificate was issued to another server.";
            if ((errors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
                return "The certificate was not issued by a trusted certificate authority.";
            return "The server did not present a certificate.";
        }
    }
}
