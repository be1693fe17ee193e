/*
 * A CORS configuration held as a list of entries, each a value with allowed methods.
 */
using System.Collections.Generic;


namespace JalvaDor.Contracts.Cors
{
	public class CorsConfiguration
	{
		public IList<CorsEntry> Entries { get; set; }
	}
}
