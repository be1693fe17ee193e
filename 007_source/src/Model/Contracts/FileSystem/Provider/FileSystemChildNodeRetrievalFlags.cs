/*
 * Extra kinds of child entry a listing can include; they combine, e.g. Hidden|System is 3.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.Provider
{
	[Flags]
	public enum FileSystemChildNodeRetrievalFlags
	{
		None = 0,
		Hidden = 1 << 0,
		System = 1 << 1,
		VirtualDirectoryFiles = 1 << 2
	}
}
