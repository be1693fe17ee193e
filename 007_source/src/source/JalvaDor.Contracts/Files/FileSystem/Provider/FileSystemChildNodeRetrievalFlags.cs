/*
 * Bit flags for child retrieval, each a distinct bit: Hidden | SortByID equals 1 + 8 = 9.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    [Flags]
    public enum FileSystemChildNodeRetrievalFlags
    {
        None = 0,
        Hidden = 1,
        System = 1 << 1,
        VirtualDirectoryFiles = 1 << 2,
        SortByID = 1 << 3,
        IncludeDirPlaceholdingFiles = 1 << 4
    }
}
