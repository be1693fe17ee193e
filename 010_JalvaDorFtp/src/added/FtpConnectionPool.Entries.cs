// Added: the other half of FtpConnectionPool (src/JalvaDor.Ftp/FileSystem/Provider/Connection/FtpConnectionManager.cs),
// lost from the first commit: the accessors of a pool entry and the continuation that observes a background disconnect.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rebex.Net;

namespace FtpConnections
{
    sealed partial class FtpConnectionPool
    {
        private sealed partial class ContinuationCache
        {
            internal void OnDisconnected(Task task)
            {
                // a failed disconnect of a session that is given up anyway is of no interest: observe it
                var ignored = task.Exception;
            }
        }

        private sealed partial class PoolEntry
        {
            public int GetCount() { return count; }
            public void SetCount(int value) { count = value; }

            public int GetMaxCount() { return maxCount; }
            public void SetMaxCount(int value) { maxCount = value; }

            public Stack<IFtp> GetConnections() { return connections; }
            public void SetConnections(Stack<IFtp> value) { connections = value; }
        }
    }
}
