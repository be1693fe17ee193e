// Added: the FTP file-system node contract that FtpNode (010) implements; no file of the first commit holds it.
using JalvaDor.Contracts.Files.FileSystem.Provider;

namespace JalvaDor.Ftp.Contracts.FileSystem
{
    public interface IFtpFileSystemNode : IFileSystemNode
    {
    }
}
