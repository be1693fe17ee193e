/*
 * Bit flags for HTTP methods allowed by CORS; values combine, so Get|Post is 5.
 */
using System;

namespace JalvaDor.Contracts.Cors
{
	[Flags]
	public enum CorsMethods
	{
		None = 0,
		Get = 1 << 0,
		Head = 1 << 1,
		Post = 1 << 2,
		Put = 1 << 3,
		Delete = 1 << 4,

	}
}
