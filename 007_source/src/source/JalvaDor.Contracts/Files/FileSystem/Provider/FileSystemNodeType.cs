/*
 * Node kind flags; All is 3, the same as File | Container.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
    [Flags]
    public enum FileSystemNodeType
    {
        None = 0,
        File = 1,
        Container = 2,
        All = 3
    }
}
