/*
 * Node attribute bits; VirtualDirectoryFile is 1 << 4, i.e. 16, which leaves 8 unassigned.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.Provider
{
	[Flags]
	public enum FileSystemNodeAttributes
	{
		None = 0,
		Hidden = 1 << 0,
		System = 1 << 1,
		Readonly = 1 << 2,
		VirtualDirectoryFile = 1 << 4
	}
}
