/*
 * One file or container returned by a provider. Identity, name, path, the nullable size and
 * timestamps, type, attribute flags and image objects are read-only. Checksum, content type, cache
 * control and annotations can also be set.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
	public interface IFileSystemNode
	{
		string ID { get; }
		string Name { get; }
		string Path { get; }
		long? Size { get; }
		DateTime? CreationTimeUtc { get; }
		DateTime? LastModificationTimeUtc { get; }
		FileSystemNodeType NodeType { get; }
		FileSystemNodeAttributes Attributes { get; }
		object SmallImage { get; }
		object LargeImage { get; }
		object FileTypeSmallImage { get; }
		object FileTypeLargeImage { get; }
		string Checksum { get; set; }
		string ContentType { get; set; }
		string CacheControl { get; set; }
		Annotations Annotations { get; set; }
	}
}
