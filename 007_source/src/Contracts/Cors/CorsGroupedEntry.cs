/*
 * Pairs one set of CORS methods with the list of origins that share it.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Cors
{
	public class CorsGroupedEntry
	{
		public CorsMethods Methods { get; set; }
		public List<string> Origins { get; set; }
	}
}
