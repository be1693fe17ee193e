using System;
using JalvaDor.Contracts.Projects;
using JalvaDor.Core;
using JalvaDor.Ftp.Contracts;
using JalvaDor.Ftp.Contracts.Connection;
using Rebex.Net;
using Xunit;

namespace JalvaDor.Tests
{
    // The FTP connection dialog (012 FtpProjectEditWindow, WPF) stores its fields on the project with 011's
    // IProjectExtensions and tests a clone of it; the connection pool reads them back as FtpConnectionData.
    public sealed class FtpUITests : IDisposable
    {
        readonly ChassisService chassis = TestHost.Compose();

        public void Dispose() => chassis.Dispose();

        [Fact]
        public void DialogFieldsReachTheConnectionDataOfEveryProxyTypeAndSecurity()
        {
            foreach (FtpProxyType proxy in Enum.GetValues(typeof(FtpProxyType)))
            foreach (SslMode ssl in Enum.GetValues(typeof(SslMode)))
            {
                var project = chassis.ComponentCompositionService.NewProject();
                project.SetFtpProjectType();
                // as FtpProjectEditWindow.ApplyView writes them
                project.SetHost("ftp.example.test");
                project.SetPort(2121);
                project.SetLogin("user");
                project.SetPassword("secret");
                project.SetIsBinary(false);
                project.SetIsPassive(false);
                project.SetTimeout(12000);
                project.SetProxyHost("proxy.test");
                project.SetProxyLogin("puser");
                project.SetProxyPassword("ppass");
                project.SetProxyType(proxy);
                project.SetProxyPort(1080);
                project.SetSslMode(ssl);
                project.SetIsSftp(ssl == SslMode.None);
                project.SetIsSingleSignOn(true);
                project.SetPrivateKey("/keys/id_rsa");
                project.SetPassphrase("phrase");

                var data = new FtpConnectionData();
                data.FillFields(project.Clone()); // the Test button tests a clone
                var expected = new FtpConnectionData
                {
                    Host = "ftp.example.test", Port = 2121, Login = "user", Password = "secret", IsBinary = false,
                    IsPassive = false, Timeout = 12000, ProxyHost = "proxy.test", ProxyLogin = "puser", ProxyPassword = "ppass",
                    ProxyType = proxy, ProxyPort = 1080, SslMode = ssl, IsSftp = ssl == SslMode.None, IsSingleSingOn = true,
                    PrivateKey = "/keys/id_rsa", Passphrase = "phrase",
                    SftpProxyType = proxy == FtpProxyType.Socks4 ? ProxyType.Socks4 : proxy == FtpProxyType.Socks4a ? ProxyType.Socks4a
                        : proxy == FtpProxyType.Socks5 ? ProxyType.Socks5 : proxy == FtpProxyType.HttpConnect ? ProxyType.HttpConnect : ProxyType.None
                };
                Assert.True(expected.Equals(data), $"{proxy}/{ssl}");
            }
        }
    }
}
