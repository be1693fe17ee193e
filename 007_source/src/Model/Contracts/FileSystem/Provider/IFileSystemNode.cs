/*
 * Read-mostly view of a file or container node: its ID, name and path, optional size and times,
 * type, attributes, and four implementation-specific image objects.
 */
using System;


namespace JalvaDor.Contracts.FileSystem.Provider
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
		object SmallImage { get; }		// Implementation-specific image object
		object LargeImage { get; }		// Implementation-specific image object
		object FileTypeSmallImage { get; }  // Implementation-specific image object
		object FileTypeLargeImage { get; }	// Implementation-specific image object
		/// <summary>
		/// Checksum, ContentType, CacheControl and Annotations have setters, unlike the other
		/// members, so callers can fill them in after retrieval.
		/// </summary>
		string Checksum { get; set; }
		string ContentType { get; set; }
		string CacheControl { get; set; }

		Annotations Annotations { get; set; }
	}
}
