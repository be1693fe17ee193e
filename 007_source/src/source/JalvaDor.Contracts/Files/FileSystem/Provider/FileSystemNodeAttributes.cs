/*
 * Bit flags for node attributes: Hidden | Readonly equals 1 + 4 = 5, and VirtualDirectoryFile
 * alone is 256.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    [Flags]
    public enum FileSystemNodeAttributes
    {
        None = 0,
        Hidden = 1,
        System = 1 << 1,
        Readonly = 1 << 2,
        VirtualDirectory = 1 << 4,
        VirtualDirectoryFile = 1 << 8
    }
}
