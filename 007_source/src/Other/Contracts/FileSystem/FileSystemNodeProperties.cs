/*
 * Bit mask, backed by long, of the node properties a caller passes as requiredProperties to node
 * lookups. Values combine by OR: for example, Name | Size | Id gives 1 + 8 + 32 = 41.
 */
using System;

namespace JalvaDor.Contracts.FileSystem
{
    public enum FileSystemNodeProperties : long
    {
        None = 0,
        
        Name = 1,
        Path = (1 << 1),
        Type = (1 << 2),
        Size = (1 << 3),
        LastModificationTimeUtc = (1 << 4),
        Id = (1 << 5),
        SmallImage = (1 << 7),
        FileTypeSmallImage = (1 << 8),
        Checksum = (1 << 9),
        ContentType = (1 << 10)
    }
}
