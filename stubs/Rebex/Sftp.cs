// Replacement for Rebex (no registry serves it), written from JalvaDor's calls: Sftp, an SFTP session, handing the work
// to SSH.NET's SftpClient. Password and private-key sign-in; keyboard-interactive prompts are answered with the given
// password where they ask for it once, the others go to the AuthenticationRequest event (as Rebex raises it). SSH.NET
// has no GSSAPI, so single sign-on is refused with ArgumentException("Login"). SSH.NET errors become FtpException
// (a missing path is code 550).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Rebex.IO;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Rebex.Net
{
    public sealed class Proxy
    {
        public Proxy(ProxyType type, string host, int port) : this(type, ProxyAuthentication.Basic, host, port, null)
        {
        }

        public Proxy(ProxyType type, ProxyAuthentication authentication, string host, int port, NetworkCredential credentials)
        {
            ProxyType = type;
            Host = host;
            Port = port;
            Credentials = credentials;
        }

        public ProxyType ProxyType { get; }
        public string Host { get; }
        public int Port { get; }
        public NetworkCredential Credentials { get; }
    }

    public sealed class SshPrivateKey
    {
        public SshPrivateKey(string path, string passphrase)
        {
            Key = string.IsNullOrEmpty(passphrase) ? new PrivateKeyFile(path) : new PrivateKeyFile(path, passphrase);
        }

        internal PrivateKeyFile Key { get; }
    }

    public sealed class SshGssApiCredentials
    {
    }

    public sealed class SshAuthenticationItem
    {
        internal SshAuthenticationItem(AuthenticationPrompt prompt)
        {
            Source = prompt;
        }

        internal AuthenticationPrompt Source { get; }
        public string Prompt => Source.Request;
        public bool IsSecret => !Source.IsEchoed;
        public string Response { get => Source.Response; set => Source.Response = value; }
    }

    /// <summary>The prompts of a keyboard-interactive sign-in; the handler sets each Response, or Cancel.</summary>
    public sealed class SshAuthenticationRequestEventArgs : EventArgs
    {
        internal SshAuthenticationRequestEventArgs(string name, string instructions, IList<SshAuthenticationItem> items)
        {
            Name = name;
            Instructions = instructions;
            Items = items;
        }

        public string Name { get; }
        public string Instructions { get; }
        public IList<SshAuthenticationItem> Items { get; }
        public bool Cancel { get; set; }
    }

    public sealed class Sftp : IFtp, IDisposable
    {
        SftpClient client;
        string host;
        int port;

        public int Timeout { get; set; } = 60000;

        public Proxy Proxy { get; set; }

        public SftpOptions Options { get; set; }

        public SessionSettings Settings { get; } = new SessionSettings();

        public event EventHandler<SshAuthenticationRequestEventArgs> AuthenticationRequest;

        public bool IsConnected => client != null && client.IsConnected;

        public bool IsAuthenticated => IsConnected;

        public void Connect(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public void Login(string userName, string password) => Login(userName, password, null);

        public void Login(SshGssApiCredentials credentials)
        {
            throw new ArgumentException("GSSAPI single sign-on is not supported.", "Login");
        }

        public void Login(string userName, string password, SshPrivateKey privateKey)
        {
            if (host == null)
                throw new InvalidOperationException("Not connected.");
            var methods = new List<AuthenticationMethod>();
            if (privateKey != null)
                methods.Add(new PrivateKeyAuthenticationMethod(userName, privateKey.Key));
            if (!string.IsNullOrEmpty(password))
                methods.Add(new PasswordAuthenticationMethod(userName, password));
            var interactive = new KeyboardInteractiveAuthenticationMethod(userName);
            bool passwordGiven = false;
            interactive.AuthenticationPrompt += (s, e) =>
            {
                if (!passwordGiven && !string.IsNullOrEmpty(password) && e.Prompts.Count == 1 && !e.Prompts[0].IsEchoed &&
                    e.Prompts[0].Request.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    passwordGiven = true;
                    e.Prompts[0].Response = password;
                    return;
                }
                var args = new SshAuthenticationRequestEventArgs(e.Username, e.Instruction, e.Prompts.Select(p => new SshAuthenticationItem(p)).ToList());
                AuthenticationRequest?.Invoke(this, args);
                if (args.Cancel || AuthenticationRequest == null)
                    throw new SshAuthenticationException("The sign-in was cancelled.");
            };
            methods.Add(interactive);

            ConnectionInfo info;
            if (Proxy == null || Proxy.ProxyType == ProxyType.None)
                info = new ConnectionInfo(host, port, userName, methods.ToArray());
            else
                info = new ConnectionInfo(host, port, userName, ToProxyTypes(Proxy.ProxyType), Proxy.Host, Proxy.Port,
                    Proxy.Credentials?.UserName, Proxy.Credentials?.Password, methods.ToArray());
            info.Timeout = TimeSpan.FromMilliseconds(Timeout);

            client?.Dispose();
            client = new SftpClient(info) { OperationTimeout = TimeSpan.FromMilliseconds(Timeout) };
            if (Settings.UseLargeBuffers)
                client.BufferSize = 256 * 1024;
            Run(() => client.Connect());
        }

        static ProxyTypes ToProxyTypes(ProxyType type)
        {
            switch (type)
            {
                case ProxyType.Socks4: return ProxyTypes.Socks4;
                case ProxyType.Socks5: return ProxyTypes.Socks5;
                case ProxyType.HttpConnect: return ProxyTypes.Http;
                default: throw new ArgumentException("This proxy type is not supported for SFTP.", "Settings");
            }
        }

        SftpClient Client => client ?? throw new FtpException("Not connected.");

        static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SftpPathNotFoundException ex)
            {
                throw new FtpException(ex.Message, ex, FtpResponse.NotFound);
            }
            catch (Exception ex) when (ex is SshException || ex is IOException || ex is System.Net.Sockets.SocketException || ex is TimeoutException)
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

        public bool FileExists(string path) => Run(() => Client.Exists(path) && Client.GetAttributes(path).IsRegularFile);

        public bool DirectoryExists(string path) => Run(() => Client.Exists(path) && Client.GetAttributes(path).IsDirectory);

        public long GetFileSize(string path) => Run(() => Client.GetAttributes(path).Size);

        public long GetFileLength(string path) => GetFileSize(path);

        public FileSystemItem GetInfo(string path) => ToItem(Run(() => Client.Get(path)));

        public IList<FileSystemItem> GetItems(string path) =>
            Run(() => Client.ListDirectory(path).Where(f => f.Name != "." && f.Name != "..").Select(ToItem).ToList());

        static FileSystemItem ToItem(Renci.SshNet.Sftp.ISftpFile file) => new SftpItem
        {
            Path = file.FullName,
            Name = file.Name,
            IsDirectory = file.IsDirectory,
            Length = file.IsDirectory ? 0 : file.Length,
            LastWriteTime = file.LastWriteTimeUtc,
            Permissions = (file.OwnerCanRead ? 0x100 : 0) | (file.OwnerCanWrite ? 0x80 : 0) | (file.OwnerCanExecute ? 0x40 : 0)
        };

        public void Rename(string from, string to) => Run(() => Client.RenameFile(from, to));

        public void Delete(string path, TraversalMode mode) => Run(() => DeleteTree(path));

        void DeleteTree(string path)
        {
            foreach (var file in Client.ListDirectory(path).Where(f => f.Name != "." && f.Name != ".."))
            {
                if (file.IsDirectory)
                    DeleteTree(file.FullName);
                else
                    Client.DeleteFile(file.FullName);
            }
            Client.DeleteDirectory(path);
        }

        public void DeleteFile(string path) => Run(() => Client.DeleteFile(path));

        public void ChangeDirectory(string path) => Run(() => Client.ChangeDirectory(path));

        public void CreateDirectory(string path) => Run(() => Client.CreateDirectory(path));

        public long PutFile(Stream source, string path)
        {
            long start = source.CanSeek ? source.Position : 0;
            Run(() => Client.UploadFile(source, path, true));
            return source.CanSeek ? source.Position - start : -1;
        }

        public Stream GetDownloadStream(string path, SeekOrigin origin, long offset)
        {
            var stream = Run(() => Client.OpenRead(path));
            if (offset != 0 || origin != SeekOrigin.Begin)
                stream.Seek(offset, origin);
            return stream;
        }

        public void Dispose()
        {
            client?.Dispose();
        }
    }
}
