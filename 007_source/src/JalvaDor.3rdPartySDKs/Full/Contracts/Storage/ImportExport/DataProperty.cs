/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using JalvaDor.Contracts.ImportExport;

namespace JalvaDor.Contracts.ImportExport
{
	public class DataProperty
	{
		public DataProperty()
		{
		}
	}
}
