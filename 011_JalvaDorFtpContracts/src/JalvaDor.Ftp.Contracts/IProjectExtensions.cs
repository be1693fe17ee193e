using System;
using System.Globalization;
using JalvaDor.Contracts.Projects;
using Rebex.Net;

namespace JalvaDor.Ftp.Contracts
{
    /// <summary>
    /// FTP Project.
    /// IProject extensions.
    /// </summary>
    public static class IProjectExtensions
    {
        /// <summary>
        /// Sets the type of the project to FTP project type.
        /// </summary>
        /// <param name="project">Project.</param>
        public static void SetFtpProjectType(this IProject project)
        {
            project.SetProperty("JalvaDor.ProjectType", "JalvaDor.Ftp.Project");
        }

        /// <summary>
        /// Gets the use proxy.
        /// </summary>
        /// <returns>The use proxy.</returns>
        /// <param name="project">Project.</param>
        public static bool GetUseProxy(this IProject project)
        {
            return project.GetProxyType() != FtpProxyType.None;
        }

        /// <summary>
        /// Gets the proxy host.
        /// </summary>
        /// <returns>The proxy host.</returns>
        /// <param name="project">Project.</param>
        public static string GetProxyHost(this IProject project)
        {
            return project.GetProperty("Proxy.Host") ?? string.Empty;
        }

        /// <summary>
        /// Sets the proxy host.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetProxyHost(this IProject project, string value)
        {
            project.SetProperty("Proxy.Host", GetNonEmptyString(value));
        }

        /// <summary>
        /// Gets the proxy login.
        /// </summary>
        /// <returns>The proxy login.</returns>
        /// <param name="project">Project.</param>
        public static string GetProxyLogin(this IProject project)
        {
            return project.GetProperty("Proxy.Login") ?? string.Empty;
        }

        /// <summary>
        /// Sets the proxy login.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetProxyLogin(this IProject project, string value)
        {
            project.SetProperty("Proxy.Login", GetNonEmptyString(value));
        }

        /// <summary>
        /// Gets the proxy password.
        /// </summary>
        /// <returns>The proxy password.</returns>
        /// <param name="project">Project.</param>
        public static string GetProxyPassword(this IProject project)
        {
            return project.GetProperty("Proxy.Password") ?? string.Empty;
        }

        /// <summary>
        /// Sets the proxy password.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetProxyPassword(this IProject project, string value)
        {
            project.SetProperty("Proxy.Password", GetNonEmptyString(value));
        }

        /// <summary>
        /// Gets the proxy port.
        /// </summary>
        /// <returns>The proxy port.</returns>
        /// <param name="project">Project.</param>
        public static int GetProxyPort(this IProject project)
        {
            var rv = project.GetProperty("Proxy.Port");
            int pport;
            if (rv == null || !int.TryParse(rv, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out pport))
            {
                pport = 8080;
            }

            return pport;
        }

        /// <summary>
        /// Sets the proxy port.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetProxyPort(this IProject project, int value)
        {
            project.SetProperty(
                "Proxy.Port",
                value == 8080 && !project.GetUseProxy() ? null : value.ToString(NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Gets the type of the proxy.
        /// </summary>
        /// <returns>The proxy type.</returns>
        /// <param name="project">Project.</param>
        public static FtpProxyType GetProxyType(this IProject project)
        {
            var rv = project.GetProperty("Proxy.Type");
            if (rv == null)
            {
                return FtpProxyType.None;
            }

            rv = rv.ToLowerInvariant();
            switch (rv)
            {
                case "socks5":
                    return FtpProxyType.Socks5;
                case "socks4":
                    return FtpProxyType.Socks4;
                case "socks4a":
                    return FtpProxyType.Socks4a;
                case "http":
                    return FtpProxyType.HttpConnect;
                case "http/socks5":
                    return FtpProxyType.FtpSite;
                case "http/socks4":
                    return FtpProxyType.FtpUser;
                case "http/socks4a":
                    return FtpProxyType.FtpOpen;
                case "http/socks4b":
                    return FtpProxyType.FtpDoubleLogin;
                default:
                    return FtpProxyType.None;
            }
        }

        /// <summary>
        /// Sets the type of the proxy.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetProxyType(this IProject project, FtpProxyType value)
        {
            string t;
            switch (value)
            {
                case FtpProxyType.Socks5:
                    t = "socks5";
                    break;
                case FtpProxyType.Socks4:
                    t = "socks4";
                    break;
                case FtpProxyType.Socks4a:
                    t = "socks4a";
                    break;
                case FtpProxyType.HttpConnect:
                    t = "http";
                    break;
                case FtpProxyType.FtpSite:
                    t = "http/socks5";
                    break;
                case FtpProxyType.FtpUser:
                    t = "http/socks4";
                    break;
                case FtpProxyType.FtpOpen:
                    t = "http/socks4a";
                    break;
                case FtpProxyType.FtpDoubleLogin:
                    t = "http/socks4b";
                    break;
                default:
                    t = null;
                    break;
            }

            project.SetProperty("Proxy.Type", t);
        }

        /// <summary>
        /// Gets the type of the sftp proxy.
        /// </summary>
        /// <returns>The sftp proxy type.</returns>
        /// <param name="project">Project.</param>
        public static ProxyType GetSftpProxyType(this IProject project)
        {
            switch (project.GetProxyType())
            {
                case FtpProxyType.Socks5:
                    return ProxyType.Socks5;
                case FtpProxyType.Socks4:
                    return ProxyType.Socks4;
                case FtpProxyType.Socks4a:
                    return ProxyType.Socks4a;
                case FtpProxyType.HttpConnect:
                    return ProxyType.HttpConnect;
                default:
                    return ProxyType.None;
            }
        }

        /// <summary>
        /// Gets the host.
        /// </summary>
        /// <returns>The host.</returns>
        /// <param name="project">Project.</param>
        public static string GetHost(this IProject project)
        {
            return project.GetProperty("Remote.Host") ?? string.Empty;
        }

        /// <summary>
        /// Sets the host.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetHost(this IProject project, string value)
        {
            project.SetProperty("Remote.Host", GetNonEmptyString(value));
        }

        /// <summary>
        /// Gets the login.
        /// </summary>
        /// <returns>The login.</returns>
        /// <param name="project">Project.</param>
        public static string GetLogin(this IProject project)
        {
            return project.GetProperty("Remote.Login") ?? string.Empty;
        }

        /// <summary>
        /// Sets the login.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetLogin(this IProject project, string value)
        {
            project.SetProperty("Remote.Login", GetNonEmptyString(value));
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <returns>The password.</returns>
        /// <param name="project">Project.</param>
        public static string GetPassword(this IProject project)
        {
            return project.GetProperty("Remote.Password") ?? string.Empty;
        }

        /// <summary>
        /// Sets the password.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetPassword(this IProject project, string value)
        {
            project.SetProperty("Remote.Password", GetNonEmptyString(value));
        }

        /// <summary>
        /// Gets the port.
        /// </summary>
        /// <returns>The port.</returns>
        /// <param name="project">Project.</param>
        public static int GetPort(this IProject project)
        {
            var rv = project.GetProperty("Remote.Port");
            int p;
            if (rv == null || !int.TryParse(rv, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out p))
            {
                p = GetDefaultPort(project);
            }

            return p;
        }

        /// <summary>
        /// Sets the port.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetPort(this IProject project, int value)
        {
            project.SetProperty("Remote.Port", value.ToString(NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Gets the private key.
        /// </summary>
        /// <returns>The private key.</returns>
        /// <param name="project">Project.</param>
        public static string GetPrivateKey(this IProject project)
        {
            return project.GetProperty("Auth.PrivateKey") ?? string.Empty;
        }

        /// <summary>
        /// Sets the private key.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetPrivateKey(this IProject project, string value)
        {
            project.SetProperty("Auth.PrivateKey", GetNonEmptyString(value));
        }

        /// <summary>
        /// Gets the passphrase.
        /// </summary>
        /// <returns>The passphrase.</returns>
        /// <param name="project">Project.</param>
        public static string GetPassphrase(this IProject project)
        {
            return project.GetProperty("Auth.Passphrase") ?? string.Empty;
        }

        /// <summary>
        /// Sets the passphrase.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="value">Value.</param>
        public static void SetPassphrase(this IProject project, string value)
        {
            project.SetProperty("Auth.Passphrase", GetNonEmptyString(value));
        }

        /// <summary>
        /// Sets the SSL mode.
        /// </summary>
        /// <param name="project">Project.</param>
        /// <param name="mode">Mode.</param>
        public static void SetSslMode(this IProject project, SslMode mode)
        {
            string m;
            switch (mode)
            {
                case SslMode.Explicit:
                    m = "explicit";
                    break;
                case SslMode.Implicit:
                    m = "implicit";
                    break;
                default:
                    m = null;
                    break;
            }

            project.SetProperty("Ftp.SslMode", m);
        }

        /// <summary>
        /// Gets the SSL mode.
        /// </summary>
        /// <returns>The SSL mode.</returns>
        /// <param name="project">Project.</param>
        public static SslMode GetSslMode(this IProject project)
        {
            var rv = project.GetProperty("Ftp.SslMode");
            if (rv == null)
            {
                return SslMode.None;
            }

            rv = rv.ToLowerInvariant();
            switch (rv)
            {
                case "explicit":
                    return SslMode.Explicit;
                case "implicit":
                    return SslMode.Implicit;
                default:
                    return SslMode.None;
            }
        }

        /// <summary>
        /// Gets if protocol is sftp.
        /// </summary>
        /// <returns>True if protocol == sftp.</returns>
        public static bool GetIsSftp(this IProject project)
        {
            return GetBoolProperty(project, "IsSftp", false);
        }

        /// <summary>
        /// Sets if protocol is sftp.
        /// </summary>
        /// <param name="value">Value.</param>
        public static void SetIsSftp(this IProject project, bool value)
        {
            SetBoolProperty(project, "IsSftp", value, default(bool));
        }

        public static bool GetIsBinary(this IProject project)
        {
            return GetBoolProperty(project, "Transfer.Binary", true);
        }

        public static void SetIsBinary(this IProject project, bool value)
        {
            SetBoolProperty(project, "Transfer.Binary", value, null);
        }

        public static bool GetIsPassive(this IProject project)
        {
            return GetBoolProperty(project, "Transfer.Passive", true);
        }

        public static void SetIsPassive(this IProject project, bool value)
        {
            SetBoolProperty(project, "Transfer.Passive", value, null);
        }

        public static bool GetIsSingleSignOn(this IProject project)
        {
            return GetBoolProperty(project, "IsSingleSignOn", false);
        }

        public static void SetIsSingleSignOn(this IProject project, bool value)
        {
            SetBoolProperty(project, "IsSingleSignOn", value, default(bool));
        }

        public static int GetTimeout(this IProject project)
        {
            var rv = project.GetProperty("Connection.Timeout");
            int timeout;
            if (rv == null || !int.TryParse(rv, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out timeout))
            {
                timeout = 30000;
            }

            return timeout;
        }

        public static void SetTimeout(this IProject project, int value)
        {
            project.SetProperty("Connection.Timeout", value.ToString(NumberFormatInfo.InvariantInfo));
        }

        private static bool GetBoolProperty(IProject project, string id, bool defaultValue)
        {
            var rv = project.GetProperty(id);
            if (rv == null)
            {
                return defaultValue;
            }
            else
            {
                return string.Equals("TRUE", rv, StringComparison.OrdinalIgnoreCase);
            }
        }

        private static void SetBoolProperty(IProject project, string id, bool value, bool? defaultValue)
        {
            project.SetProperty(id, (defaultValue.HasValue && value == defaultValue.Value) ? null : (value ? "TRUE" : "FALSE"));
        }

        private static int GetDefaultPort(IProject project)
        {
            return project.GetIsSftp() ? 22 : 21;
        }

        private static string GetNonEmptyString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            else
            {
                return value;
            }
        }
    }
}
