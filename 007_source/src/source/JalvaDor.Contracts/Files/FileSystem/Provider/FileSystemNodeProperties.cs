/*
 * Flags, backed by long, naming which properties a provider must fill in when it returns a node.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.Provider
{
	[Flags]
	public enum FileSystemNodeProperties : long
	{
		None = 0,
		Name = 1 << 0,
		Path = 1 << 1,
		Type = 1 << 2,
		Size = 1 << 3,
		LastModificationTimeUtc = 1 << 4,
		ID = 1 << 5,
		SmallImage = 1 << 7,
		FileTypeSmallImage = 1 << 8,
		Checksum = 1 << 9,
		ContentType = 1 << 10,
		Attributes = 1 << 11,
		LargeImage = 1 << 12,
		FileTypeLargeImage = 1 << 13,
		CacheControl = 1 << 14,
		Annotations = 1 << 15,
		/// <summary>
		/// Equals 1+2+4+8+16+32 = 63, so images, checksum, content type, attributes, cache control
		/// and annotations must be requested separately.
		/// </summary>
		Default = Name | Path | Type | Size | LastModificationTimeUtc | ID
	}
}
