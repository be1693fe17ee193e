/*
 * Pairs one string value with a CORS methods value; both are plain properties with no validation.
 */
namespace JalvaDor.Contracts.Files.Cors
{
	public class CorsEntry
	{
		#region ' Properties '
		private string _value;

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		private CorsMethods _methods;

		public CorsMethods Methods
		{
			get { return _methods; }
			set { _methods = value; }
		}

		#endregion ' Properties '
	}
}
