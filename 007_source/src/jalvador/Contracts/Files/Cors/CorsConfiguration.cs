/*
 * A plain mutable container for a list of CORS entries; the list stays null until assigned.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Files.Cors
{
	public class CorsConfiguration
	{
		#region ' Properties '
		private IList<CorsEntry> _entries;

		public IList<CorsEntry> Entries
		{
			get { return _entries; }
			set { _entries = value; }
		}

		#endregion ' Properties '
	}
}
