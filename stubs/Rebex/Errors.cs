// Replacement for Rebex (no registry serves it), written from JalvaDor's calls: the errors the FTP code tells apart.
// Both protocols throw FtpException; a missing path is code 550 (FtpResponse.NotFound) for FTP and SFTP alike.
using System;

namespace Rebex.Net
{
    public class FtpException : Exception
    {
        public FtpException(string message, Exception inner = null, int? protocolCode = null) : base(message, inner)
        {
            ProtocolCode = protocolCode;
        }

        public FtpBatchTransferProblemType ProblemType { get; } = FtpBatchTransferProblemType.None;

        public int? ProtocolCode { get; }
    }

    public static class FtpResponse
    {
        public const int NotFound = 550;
    }

    public class TlsException : Exception
    {
        public TlsException(string message, Exception inner, NetworkSessionExceptionStatus status) : base(message, inner)
        {
            Status = status;
        }

        public NetworkSessionExceptionStatus Status { get; }
    }
}
