/*
 * Bit flags for HTTP methods, so they combine: Get | Put equals 0x9.
 */
using System;

namespace JalvaDor.Contracts.Files.Cors
{
	[Flags]
	public enum CorsMethods
	{
		None = 0,
		Get = 0x1,
		Head = 0x2,
		Post = 0x4,
		Put = 0x8,
		Delete = 0x10
	}
}
