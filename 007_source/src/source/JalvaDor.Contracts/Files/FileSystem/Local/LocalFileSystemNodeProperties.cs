/*
 * Extra local node properties to request; DriveInfo is the only non-zero bit.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.Local
{
    [Flags]
    public enum LocalFileSystemNodeProperties
    {
        None = 0,
		DriveInfo = 0x01
    }
}
