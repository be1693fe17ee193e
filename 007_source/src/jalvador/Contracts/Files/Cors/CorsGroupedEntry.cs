/*
 * Pairs one CORS methods value with a list of origin strings; the list is stored without checks or
 * copying.
 */
using System.Collections.Generic;

namespace JalvaDor.Contracts.Files.Cors
{
	public class CorsGroupedEntry
	{
		#region ' Properties '

		private CorsMethods _methods;

		public CorsMethods Methods
		{
			get { return _methods; }
			set { _methods = value; }
		}

		private List<string> _origins;

		public List<string> Origins
		{
			get { return _origins; }
			set { _origins = value; }
		}

		#endregion ' Properties '
	}
}
