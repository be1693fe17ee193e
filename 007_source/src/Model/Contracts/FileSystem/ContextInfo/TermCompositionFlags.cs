/*
 * Options for composing terms; Plural asks for the plural wording.
 */
using System;

namespace JalvaDor.Contracts.FileSystem.ContextInfo
{
	[Flags]
	public enum TermCompositionFlags
	{
		None = 0,
		Plural = 1 << 0
	}
}
