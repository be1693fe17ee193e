// Replacement for Rebex (no registry serves it), written from JalvaDor's calls: IFtp, the session both Ftp (FTP, FTPS)
// and Sftp (SFTP) are, with the members the FTP code calls, and their settings.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Rebex.IO;

namespace Rebex.Net
{
    public interface IFtp
    {
        bool IsConnected { get; }
        bool IsAuthenticated { get; }
        SessionSettings Settings { get; }

        void Disconnect();
        Task DisconnectAsync(object state);

        bool FileExists(string path);
        bool DirectoryExists(string path);
        long GetFileSize(string path);
        long GetFileLength(string path);
        /// <summary>The item at a path (throws FtpException 550 when there is none).</summary>
        FileSystemItem GetInfo(string path);
        /// <summary>The items of a directory, without "." and "..".</summary>
        IList<FileSystemItem> GetItems(string path);

        void Rename(string from, string to);
        void Delete(string path, TraversalMode mode);
        void DeleteFile(string path);
        void ChangeDirectory(string path);
        void CreateDirectory(string path);
        long PutFile(Stream source, string path);
        Stream GetDownloadStream(string path, SeekOrigin origin, long offset);
    }

    public class SessionSettings
    {
        public bool UseLargeBuffers { get; set; }
    }

    public sealed class FtpSettings : SessionSettings
    {
        public TlsCipherSuite SslAllowedSuites { get; set; } = TlsCipherSuite.All;
        public TlsVersion SslAllowedVersions { get; set; } = TlsVersion.All;
        public ICertificateRequestHandler SslClientCertificateRequestHandler { get; set; }
    }
}
