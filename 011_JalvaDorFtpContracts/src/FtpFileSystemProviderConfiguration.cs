using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Ftp.Contracts.FileSystem
{
    /// <summary>
    /// This is a model for configuration to Fs Ftp Provider. It is used to set and read configuration data for Ftp live connections between JalvaDor and ftp server.
    /// </summary>
    public class FtpFileSystemProviderConfiguration
    {
        /// <summary>
        /// Gets or sets model for connection data between JalvaDor and external Ftp Server
        /// </summary>
        public FtpConnectionData ConnectionData { get; set; }

        /// <summary>
        /// Gets or sets project for ftp connection
        /// </summary>
        public IProject Project { get; set; }
    }
}
