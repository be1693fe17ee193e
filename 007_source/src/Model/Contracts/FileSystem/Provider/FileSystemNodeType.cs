/*
 * Node kinds as flags; All is File|Container, value 3.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.Provider
{
	[Flags]
	public enum FileSystemNodeType
	{
		None = 0,
		File = 1 << 0,
		Container = 1 << 1,
		All = File | Container
	}
}
