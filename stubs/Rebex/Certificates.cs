// Replacement for Rebex (no registry serves it), written from JalvaDor's calls: certificates (over
// System.Security.Cryptography.X509Certificates), the client-certificate request handler and the server-certificate
// check of FTPS.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Rebex.Security.Certificates;

namespace Rebex.Security.Certificates
{
    public sealed class Certificate
    {
        public Certificate(X509Certificate2 certificate)
        {
            X509 = certificate;
        }

        public X509Certificate2 X509 { get; }

        public byte[] GetCertHash() => X509.GetCertHash();

        public override string ToString() => X509.Subject;
    }

    public sealed class CertificateChain
    {
        public CertificateChain(params Certificate[] certificates)
        {
            Certificates = certificates;
        }

        public Certificate[] Certificates { get; }

        public Certificate LeafCertificate => Certificates.Length == 0 ? null : Certificates[0];

        public static CertificateChain BuildFrom(Certificate certificate)
        {
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.Build(certificate.X509);
            var rest = chain.ChainElements.Cast<X509ChainElement>().Skip(1).Select(e => new Certificate(e.Certificate));
            return new CertificateChain(new[] { certificate }.Concat(rest).ToArray());
        }

        public static CertificateChain LoadPfx(string path, string password) =>
            new CertificateChain(new Certificate(new X509Certificate2(path, password, X509KeyStorageFlags.UserKeySet)));
    }

    public sealed class DistinguishedName
    {
        public DistinguishedName(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    [Flags]
    public enum CertificateFindOptions
    {
        None = 0,
        IsTimeValid = 1,
        HasPrivateKey = 2,
        ClientAuthentication = 4
    }

    /// <summary>A certificate store of the current user.</summary>
    public sealed class CertificateStore
    {
        const string ClientAuthenticationOid = "1.3.6.1.5.5.7.3.2";
        readonly string name;

        public CertificateStore(string name)
        {
            this.name = name;
        }

        public Certificate[] FindCertificates(CertificateFindOptions options) => FindCertificates(new DistinguishedName[0], options);

        public Certificate[] FindCertificates(DistinguishedName[] issuers, CertificateFindOptions options)
        {
            var store = new X509Store(name, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            }
            catch (CryptographicException)
            {
                return new Certificate[0]; // a store that does not exist holds no certificate
            }
            try
            {
                var now = DateTime.Now;
                return store.Certificates.Cast<X509Certificate2>()
                    .Where(c => (options & CertificateFindOptions.IsTimeValid) == 0 || (c.NotBefore <= now && now <= c.NotAfter))
                    .Where(c => (options & CertificateFindOptions.HasPrivateKey) == 0 || c.HasPrivateKey)
                    .Where(c => (options & CertificateFindOptions.ClientAuthentication) == 0 || IsForClientAuthentication(c))
                    .Where(c => issuers.Length == 0 || issuers.Any(i => string.Equals(i.Name, c.Issuer, StringComparison.OrdinalIgnoreCase)))
                    .Select(c => new Certificate(c))
                    .ToArray();
            }
            finally
            {
                store.Close();
            }
        }

        static bool IsForClientAuthentication(X509Certificate2 certificate)
        {
            var usage = certificate.Extensions.OfType<X509EnhancedKeyUsageExtension>().FirstOrDefault();
            return usage == null || usage.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>().Any(o => o.Value == ClientAuthenticationOid);
        }
    }
}

namespace Rebex.Net
{
    /// <summary>The TLS session a client certificate is asked for; ServerCertificate is the server's chain.</summary>
    public sealed class TlsSocket
    {
        public TlsSocket(CertificateChain serverCertificate)
        {
            ServerCertificate = serverCertificate;
        }

        public CertificateChain ServerCertificate { get; }
    }

    public interface ICertificateRequestHandler
    {
        CertificateChain Request(TlsSocket socket, DistinguishedName[] issuers);
    }

    public static class CertificateRequestHandler
    {
        /// <summary>A handler that always answers with the given chain.</summary>
        public static ICertificateRequestHandler CreateRequestHandler(CertificateChain chain) => new Fixed(chain);

        sealed class Fixed : ICertificateRequestHandler
        {
            readonly CertificateChain chain;

            public Fixed(CertificateChain chain)
            {
                this.chain = chain;
            }

            public CertificateChain Request(TlsSocket socket, DistinguishedName[] issuers) => chain;
        }
    }

    /// <summary>The server certificate of an FTPS session, to be accepted or rejected by the handler.</summary>
    public sealed class SslCertificateValidationEventArgs : EventArgs
    {
        public SslCertificateValidationEventArgs(string serverName, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors policyErrors)
        {
            ServerName = serverName;
            Certificate = certificate;
            Chain = chain;
            PolicyErrors = policyErrors;
        }

        public string ServerName { get; }
        public X509Certificate2 Certificate { get; }
        public X509Chain Chain { get; }
        public SslPolicyErrors PolicyErrors { get; }
        public bool Accepted { get; private set; }

        public void Accept() => Accepted = true;

        public void Reject() => Accepted = false;
    }
}
