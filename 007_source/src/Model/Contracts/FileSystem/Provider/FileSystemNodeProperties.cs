/*
 * Long-backed flags naming which node properties a caller requires; they combine, e.g.
 * Name|Path|Size is 11. Bit 6 has no member, so SmallImage is 128.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.Provider
{
	[Flags]
	public enum FileSystemNodeProperties : long
	{
		None = 0L,
		Name = 1L << 0,
		Path = 1L << 1,
		Type = 1L << 2,
		Size = 1L << 3,
		LastModificationTimeUtc = 1L << 4,
		ID = 1L << 5,
		SmallImage = 1L << 7,
		FileTypeSmallImage = 1L << 8,
		Checksum = 1L << 9,
		ContentType = 1L << 10,
		Attributes = 1L << 11,      // Hidden, System, Readonly, etc.
		LargeImage = 1L << 12,
		FileTypeLargeImage = 1L << 13,
		CacheControl = 1L << 14
	}
}
