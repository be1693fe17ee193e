/*
 * Bit flags shaping a term; Plural | Indefinite equals 0x5.
 */
using System;

namespace JalvaDor.Contracts.Files.FileSystem.ContextInfo
{
    [Flags]
    public enum TermCompositionFlags
    {
        None = 0,
		Plural = 0x1,
		IncludeGenericTerms = 0x2,
		Indefinite = 0x4
    }
}
