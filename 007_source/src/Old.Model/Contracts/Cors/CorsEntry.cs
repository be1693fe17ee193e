/*
 * One CORS rule: a value string and the methods allowed for it.
 */
namespace JalvaDor.Contracts.Cors
{
	public class CorsEntry
	{
		public string Value { get; set; }
		public CorsMethods Methods { get; set; }
	}
}
