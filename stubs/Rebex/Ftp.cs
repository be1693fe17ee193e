// Replacement for Rebex (no registry serves it), written from JalvaDor's calls: Ftp, an FTP/FTPS session, handing the
// work to FluentFTP's FtpClient. Rebex connects in Connect and signs in in Login; FluentFTP does both in one call, so
// Connect keeps the server and Login opens the session. FluentFTP errors become FtpException (with the server's code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using FluentFTP;
using FluentFTP.Proxy.SyncProxy;
using Rebex.IO;
using Rebex.Security.Certificates;
using FluentException = FluentFTP.Exceptions.FtpException;
using FluentCommandException = FluentFTP.Exceptions.FtpCommandException;

namespace Rebex.Net
{
    public sealed class FtpProxy
    {
        public FtpProxy(FtpProxyType type, string host, int port, NetworkCredential credentials = null)
        {
            ProxyType = type;
            Host = host;
            Port = port;
            Credentials = credentials;
        }

        public FtpProxyType ProxyType { get; }
        public string Host { get; }
        public int Port { get; }
        public NetworkCredential Credentials { get; }
    }

    public sealed class Ftp : IFtp, IDisposable
    {
        FtpClient client;
        string host;
        int port;
        SslMode sslMode;
        byte[] acceptedCertificateHash;

        // the server certificates seen per host:port, for the client-certificate request of the next session
        static readonly Dictionary<string, CertificateChain> serverCertificates = new Dictionary<string, CertificateChain>();

        public bool Passive { get; set; } = true;

        /// <summary>Milliseconds.</summary>
        public int Timeout { get; set; } = 60000;

        public FtpProxy Proxy { get; set; }

        public FtpTransferType TransferType { get; set; } = FtpTransferType.Binary;

        public FtpSettings Settings { get; } = new FtpSettings();

        SessionSettings IFtp.Settings => Settings;

        public event EventHandler<SslCertificateValidationEventArgs> ValidatingCertificate;

        public bool IsConnected => client != null && client.IsConnected;

        public bool IsAuthenticated => client != null && client.IsConnected && client.IsAuthenticated;

        public void Connect(string host, int port, SslMode mode)
        {
            this.host = host;
            this.port = port;
            sslMode = mode;
        }

        public void Login(string userName, string password)
        {
            if (host == null)
                throw new InvalidOperationException("Not connected.");
            client?.Dispose();
            client = CreateClient(new NetworkCredential(userName, password));
            var config = client.Config;
            config.DataConnectionType = Passive ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.AutoActive;
            config.ConnectTimeout = config.ReadTimeout = config.DataConnectionConnectTimeout = config.DataConnectionReadTimeout = Timeout;
            config.UploadDataType = config.DownloadDataType = TransferType == FtpTransferType.Ascii ? FtpDataType.ASCII : FtpDataType.Binary;
            config.EncryptionMode = sslMode == SslMode.Implicit ? FtpEncryptionMode.Implicit : sslMode == SslMode.Explicit ? FtpEncryptionMode.Explicit : FtpEncryptionMode.None;
            if (Settings.UseLargeBuffers)
                config.TransferChunkSize = 1024 * 1024;
            if (sslMode != SslMode.None)
            {
                client.ValidateCertificate += OnValidateCertificate;
                AddClientCertificate(config);
                SendCloseNotify();
            }
            Run(() => client.Connect());
        }

        FtpClient CreateClient(NetworkCredential credentials)
        {
            if (Proxy == null || Proxy.ProxyType == FtpProxyType.None)
                return new FtpClient(host, credentials, port);
            var profile = new FtpProxyProfile
            {
                ProxyHost = Proxy.Host,
                ProxyPort = Proxy.Port,
                ProxyCredentials = Proxy.Credentials,
                FtpHost = host,
                FtpPort = port,
                FtpCredentials = credentials
            };
            switch (Proxy.ProxyType)
            {
                case FtpProxyType.Socks4: return new FtpClientSocks4Proxy(profile);
                case FtpProxyType.Socks4a: return new FtpClientSocks4aProxy(profile);
                case FtpProxyType.Socks5: return new FtpClientSocks5Proxy(profile);
                case FtpProxyType.HttpConnect: return new FtpClientHttp11Proxy(profile);
                case FtpProxyType.FtpUser: return new FtpClientUserAtHostProxy(profile);
                case FtpProxyType.FtpDoubleLogin: return new FtpClientBlueCoatProxy(profile);
                default: throw new ArgumentException("This proxy type is not supported.", "Settings");
            }
        }

        // FluentFTP ends a TLS channel with SslStream.ShutdownAsync, which under Mono sends the close_notify only when its
        // TLS settings ask for it (an internal member); vsftpd fails an upload whose data channel ends without it.
        // .NET sends it anyway; there the Mono type is absent and this does nothing.
        static void SendCloseNotify()
        {
            var settings = Type.GetType("Mono.Security.Interface.MonoTlsSettings, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756")?.GetProperty("DefaultSettings")?.GetValue(null);
            settings?.GetType().GetProperty("SendCloseNotify", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(settings, true);
        }

        // FluentFTP takes the client certificate before the handshake: the handler is asked with the server
        // certificate of the last session to this server (none on the first), and an empty list of issuers.
        void AddClientCertificate(FtpConfig config)
        {
            var handler = Settings.SslClientCertificateRequestHandler;
            if (handler == null)
                return;
            CertificateChain server;
            lock (serverCertificates)
                serverCertificates.TryGetValue(host + ":" + port, out server);
            if (server == null && handler.GetType().DeclaringType != typeof(CertificateRequestHandler))
                return;
            var chain = handler.Request(new TlsSocket(server), new DistinguishedName[0]);
            if (chain?.LeafCertificate != null)
                config.ClientCertificates.Add(chain.LeafCertificate.X509);
        }

        void OnValidateCertificate(FluentFTP.Client.BaseClient.BaseFtpClient control, FtpSslValidationEventArgs e)
        {
            var certificate = new X509Certificate2(e.Certificate);
            lock (serverCertificates)
                serverCertificates[host + ":" + port] = new CertificateChain(new Certificate(certificate));
            // the data connections show the same certificate again: it was answered for the control connection
            if (e.IsDataConnection && acceptedCertificateHash != null && acceptedCertificateHash.SequenceEqual(certificate.GetCertHash()))
            {
                e.Accept = true;
                return;
            }
            var args = new SslCertificateValidationEventArgs(host, certificate, e.Chain, e.PolicyErrors);
            if (ValidatingCertificate == null)
            {
                if (e.PolicyErrors == System.Net.Security.SslPolicyErrors.None)
                    args.Accept();
            }
            else
                ValidatingCertificate(this, args);
            e.Accept = args.Accepted;
            if (args.Accepted)
                acceptedCertificateHash = certificate.GetCertHash();
        }

        FtpClient Client => client ?? throw new FtpException("Not connected.");

        static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (FluentCommandException ex)
            {
                int code;
                throw new FtpException(ex.Message, ex, int.TryParse(ex.CompletionCode, out code) ? code : (int?)null);
            }
            catch (FluentFTP.Exceptions.FtpInvalidCertificateException ex)
            {
                throw new TlsException(ex.Message, ex, NetworkSessionExceptionStatus.UnclassifiableError);
            }
            catch (Exception ex) when (ex is FluentException || ex is IOException || ex is System.Net.Sockets.SocketException || ex is TimeoutException)
            {
                throw new FtpException(ex.Message, ex);
            }
        }

        static void Run(Action action) => Run(() => { action(); return 0; });

        public void Disconnect()
        {
            var c = client;
            if (c != null)
                Run(() => c.Disconnect());
        }

        public Task DisconnectAsync(object state) => Task.Run(() => Disconnect());

        public bool FileExists(string path) => Run(() => Client.FileExists(path));

        public bool DirectoryExists(string path) => Run(() => Client.DirectoryExists(path));

        public long GetFileSize(string path)
        {
            var size = Run(() => Client.GetFileSize(path, -1));
            if (size < 0)
                throw new FtpException("The file was not found: " + path, null, FtpResponse.NotFound);
            return size;
        }

        public long GetFileLength(string path) => GetFileSize(path);

        public FileSystemItem GetInfo(string path)
        {
            var item = Run(() => Client.GetObjectInfo(path, true));
            if (item == null)
                throw new FtpException("The item was not found: " + path, null, FtpResponse.NotFound);
            return ToItem(item);
        }

        public IList<FileSystemItem> GetItems(string path) =>
            Run(() => Client.GetListing(path)).Where(i => i.Name != "." && i.Name != "..").Select(ToItem).ToList();

        static FileSystemItem ToItem(FtpListItem item) => new FtpItem
        {
            Path = item.FullName,
            Name = item.Name,
            IsDirectory = item.Type == FtpObjectType.Directory,
            Length = item.Size < 0 ? 0 : item.Size,
            LastWriteTime = Utc(item.Modified),
            CreationTime = Utc(item.Created),
            Permissions = item.Chmod > 0 ? Convert.ToInt32(item.Chmod.ToString(), 8) : (int?)null
        };

        static DateTime? Utc(DateTime time) =>
            time == DateTime.MinValue ? (DateTime?)null : time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);

        public void Rename(string from, string to) => Run(() => Client.Rename(from, to));

        public void Delete(string path, TraversalMode mode) => Run(() => Client.DeleteDirectory(path));

        public void DeleteFile(string path) => Run(() => Client.DeleteFile(path));

        public void ChangeDirectory(string path) => Run(() => Client.SetWorkingDirectory(path));

        public void CreateDirectory(string path) => Run(() => Client.CreateDirectory(path, true));

        public long PutFile(Stream source, string path)
        {
            long start = source.CanSeek ? source.Position : 0;
            var status = Run(() => Client.UploadStream(source, path, FtpRemoteExists.Overwrite, true));
            if (status == FtpStatus.Failed)
                throw new FtpException("The upload failed: " + path);
            return source.CanSeek ? source.Position - start : -1;
        }

        public Stream GetDownloadStream(string path, SeekOrigin origin, long offset)
        {
            long restart = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.End ? GetFileSize(path) + offset : offset;
            return Run(() => Client.OpenRead(path, TransferType == FtpTransferType.Ascii ? FtpDataType.ASCII : FtpDataType.Binary, restart, true));
        }

        public void Dispose()
        {
            client?.Dispose();
        }
    }
}
