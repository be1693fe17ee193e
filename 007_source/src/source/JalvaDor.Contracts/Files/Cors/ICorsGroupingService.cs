/*
 * Turns a CORS configuration into a sequence of grouped entries.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Files.Cors
{
    public interface ICorsGroupingService
    {
		IEnumerable<CorsGroupedEntry> GetConvolutedEntries(CorsConfiguration config);
	}
}
