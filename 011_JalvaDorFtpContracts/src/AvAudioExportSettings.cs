using System;
using System.Runtime.CompilerServices;

namespace JalvaDor.Ftp.Contracts.Connection
{
    /// <summary>
    /// Ftp configuration data model
    /// </summary>
    public sealed class FtpConnectionData : IEquatable<FtpConnectionData>
    {
        /// <summary>
        /// Http or SOCKS proxy host
        /// </summary>
        private string _proxyHost;
        /// <summary>
        /// Username to authenticate to ProxyServer
        /// </summary>
        private string _proxyLogin;
        /// <summary>
        /// Password to authenticate to ProxyServer
        /// </summary>
        private string _proxyPassword;
        /// <summary>
        /// Http or SOCKS proxy port
        /// </summary>
        private int _proxyPort;
        /// <summary>
        /// Proxy type for FTP connection
        /// </summary>
        private Rebex.Net.FtpProxyType _ftpProxyType;
        /// <summary>
        /// Proxy type for SFTP connection
        /// </summary>
        private Rebex.Net.ProxyType _sftpProxyType;

        /// <summary>
        /// Server to which data should be uploaded or otherwise handled
        /// </summary>
        private string _host;
        /// <summary>
        /// Host port number
        /// </summary>
        private int _port;       

        /// <summary>
        /// Login
        /// </summary>
        private string _login;       
        /// <summary>
        /// Password for given login
        /// </summary>
        private string _password;
        /// <summary>
        /// A private key for secure Login at SFTP Server
        /// </summary>
        private string _privateKey;
        /// <summary>
        /// Private key that has a Passphrase for secure Login at SFTP Server
        /// </summary>
        private string _passphrase;

        /// <summary>
        /// Determines whether a connection is established using SFTP or FTP protocol
        /// </summary>
        private bool _isSftp;
        /// <summary>
        /// Determines whether data (files, catalog) will be handled in binary mode or in text mode
        /// </summary>
        private bool _isBinary;
        /// <summary>
        /// Determines whether a connection is established using active or passive mode
        /// </summary>
        private bool _isPassive;
        /// <summary>
        /// Timeout polling (s)
        /// </summary>
        private int _timeout;
        /// <summary>
        /// Secure connection mode
        /// </summary>
        private Rebex.Net.SslMode _sslMode;
        /// <summary>
        /// Determines if single-sign on for UID and PWD should be used
        /// </summary>
        private bool _isSingleSingOn;

        public FtpConnectionData()
        {
        }

        /// <summary>
        /// Fills Data fields from given project
        /// </summary>
        /// <param name="project">Project with proper ftp information</param>
        public void FillFields(JalvaDor.Contracts.Projects.IProject project)
        {
            ProxyHost = project.GetProxyHost();
            ProxyLogin = project.GetProxyLogin();
            ProxyPassword = project.GetProxyPassword();
            ProxyPort = project.GetProxyPort();
            ProxyType = project.GetProxyType();
            SftpProxyType = project.GetSftpProxyType();
            Host = project.GetHost();
            Port = project.GetPort();
            Login = project.GetLogin();
            Password = project.GetPassword();
            PrivateKey = project.GetPrivateKey();
            Passphrase = project.GetPassphrase();
            IsSftp = project.GetIsSftp();
            IsBinary = project.GetIsBinary();
            IsPassive = project.GetIsPassive();
            Timeout = project.GetTimeout();
            SslMode = project.GetSslMode();
            IsSingleSingOn = project.GetIsSingleSignOn();
        }

        #region Getters/Setters

        /// <summary>
        /// Http or SOCKS proxy host
        /// </summary>
        public string ProxyHost
        {
            get { return _proxyHost; }
            set
            {
                _proxyHost = value;
            }
        }

        /// <summary>
        /// Username to authenticate to ProxyServer
        /// </summary>
        public string ProxyLogin
        {
            get { return _proxyLogin; }
            set
            {
                _proxyLogin = value;
            }
        }

        /// <summary>
        /// Password to authenticate to ProxyServer
        /// </summary>
        public string ProxyPassword
        {
            get { return _proxyPassword; }
            set
            {
                _proxyPassword = value;
            }
        }

        /// <summary>
        /// Http or SOCKS proxy port
        /// </summary>
        public int ProxyPort
        {
            get { return _proxyPort; }
            set
            {
                _proxyPort = value;
            }
        }

        /// <summary>
        /// Proxy type for FTP connection
        /// </summary>
        public Rebex.Net.FtpProxyType ProxyType
        {
            get { return _ftpProxyType; }
            set
            {
                _ftpProxyType = value;
            }
        }

        /// <summary>
        /// Proxy type for SFTP connection
        /// </summary>
        public Rebex.Net.ProxyType SftpProxyType
        {
            get { return _sftpProxyType; }
            set
            {
                _sftpProxyType = value;
            }
        }

        /// <summary>
        /// Server to which data should be uploaded or otherwise handled
        /// </summary>
        public string Host
        {
            get { return _host; }
            set 
            { 
                _host = value; 
            }
        }

        /// <summary>
        /// Host port number
        /// </summary>
        public int Port
        {
            get { return _port; }
            set 
            { 
                _port = value; 
            }
        }       

        /// <summary>
        /// Login
        /// </summary>
        public string Login
        {
            get { return _login; }
            set 
            { 
                _login = value; 
            }
        }       
        /// <summary>
        /// Password for given login
        /// </summary>
        public string Password
        {
            get { return _password; }
            set 
            { 
                _password = value;
            }
        }

        /// <summary>
        /// A private key for secure Login at SFTP Server
        /// </summary>
        public string PrivateKey
        {
            get { return _privateKey; }
            set
            {
                _privateKey = value;
            }
        }

        /// <summary>
        /// Private key that has a Passphrase for secure Login at SFTP Server
        /// </summary>
        public string Passphrase
        {
            get { return _passphrase; }
            set
            {
                _passphrase = value;
            }
        }

        /// <summary>
        /// Determines whether a connection is established using SFTP or FTP protocol
        /// </summary>
        public bool IsSftp
        {
            get { return _isSftp; }
            set
            {
                _isSftp = value;
            }
        }

        /// <summary>
        /// Determines whether data (files, catalog) will be handled in binary mode or in text mode
        /// </summary>
        public bool IsBinary
        {
            get { return _isBinary; }
            set
            {
                _isBinary = value;
            }
        }

        /// <summary>
        /// Determines whether a connection is established using active or passive mode
        /// </summary>
        public bool IsPassive
        {
            get { return _isPassive; }
            set
            {
                _isPassive = value;
            }
        }

        /// <summary>
        /// Timeout polling (s)
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set
            {
                _timeout = value;
            }
        }

        /// <summary>
        /// Secure connection mode
        /// </summary>
        public Rebex.Net.SslMode SslMode
        {
            get { return this._sslMode; }
            set
            {
                this._sslMode = value;
            }
        }

        /// <summary>
        /// Determines if single-sign on for UID and PWD should be used
        /// </summary>
        public bool IsSingleSingOn 
        { 
            get 
            {
                return _isSingleSingOn;
            } 
            set
            {
                _isSingleSingOn = value;
            } 
        }
        #endregion

        /// <inheritdoc />
        public override bool Equals(Object obj)
        {
            var data = obj as FtpConnectionData;

            if (data == null)
            {
                return false;
            }
            return Equals(data);
        }

        /// <inheritdoc />
        public bool Equals(FtpConnectionData other)
        {
            if ((object)other == null)
            {
                return false;
            }
            return (ProxyHost == other.ProxyHost) &&
                (ProxyLogin == other.ProxyLogin) &&
                (ProxyPassword == other.ProxyPassword) &&
                (ProxyPort == other.ProxyPort) &&
                (ProxyType == other.ProxyType) &&
                (SftpProxyType == other.SftpProxyType) &&
                (Host == other.Host) &&
                (Login == other.Login) &&
                (Password == other.Password) &&
                (Port == other.Port) &&
                (PrivateKey == other.PrivateKey) &&
                (Passphrase == other.Passphrase) &&
                (IsSftp == other.IsSftp) &&
                (IsBinary == other.IsBinary) &&
                (IsPassive == other.IsPassive) &&
                (Timeout == other.Timeout) &&
                (SslMode == other.SslMode) &&
                (IsSingleSingOn == other.IsSingleSingOn);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (Host == null ? 0 : Host.GetHashCode()) ^
                Port.GetHashCode() ^ 
                (Login == null ? 0 : Login.GetHashCode()) ^ 
                (Password == null ? 0 : Password.GetHashCode());
        }
    }
}
