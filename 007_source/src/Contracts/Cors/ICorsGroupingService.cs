/*
 * Contract for turning a CorsConfiguration into grouped method-and-origins entries.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Cors
{
	public interface ICorsGroupingService
	{
		IEnumerable<CorsGroupedEntry> GetConvolutedEntries(CorsConfiguration config);
	}
}
