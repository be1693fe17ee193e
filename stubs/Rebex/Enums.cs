// Replacement for Rebex (no registry serves it), written from JalvaDor's calls: the enumerations the FTP code names.
using System;

namespace Rebex.Net
{
    public enum SslMode { None, Implicit, Explicit }

    public enum FtpProxyType { None, Socks4, Socks4a, Socks5, HttpConnect, FtpSite, FtpUser, FtpOpen, FtpDoubleLogin }

    public enum ProxyType { None, Socks4, Socks4a, Socks5, HttpConnect }

    public enum ProxyAuthentication { Basic }

    public enum FtpTransferType { Binary, Ascii }

    [Flags]
    public enum TlsCipherSuite { All = -1 }

    [Flags]
    public enum TlsVersion { All = -1 }

    [Flags]
    public enum SftpOptions { None = 0, DisableSpaceAvailable = 1 }

    public enum FtpBatchTransferProblemType { None }

    public enum NetworkSessionExceptionStatus { UnclassifiableError, ReceiveFailure }
}

namespace Rebex.IO
{
    public enum TraversalMode { Recursive }
}
