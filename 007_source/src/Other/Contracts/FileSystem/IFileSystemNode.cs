/*
 * Read model of one file system entry: its id, name, path, size, times, node type and images are
 * get-only, while Checksum, ContentType and Annotations can be set. Both times are nullable
 * DateTime values in UTC, so a missing time is null, and images are typed as object.
 */
using System;

namespace JalvaDor.Contracts.FileSystem
{
    public interface IFileSystemNode
    {
        string Id { get; }
        string Name { get; }
        string Path { get; }
        long Size { get; }
        DateTime? CreationTimeUtc { get; }
        DateTime? LastModificationTimeUtc { get; }
        FileSystemNodeType NodeType { get; }
        string Checksum { get; set; }
        string ContentType { get; set; }
        object SmallImage { get; }
        object FileTypeSmallImage { get; }

        Annotations Annotations { get; set; }
    }
}
