/*
 * Flags for local-only node data a caller can request; only DriveInfo is defined.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.Local
{
    [Flags]
    public enum LocalFileSystemNodeProperties
    {
        None = 0,
        DriveInfo = 1 << 0
    }
}
