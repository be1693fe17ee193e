/*
 * A class with no state or behavior beyond its default constructor.
 */
using JalvaDor.Contracts.ImportExport;

namespace JalvaDor.Contracts.ImportExport
{
	public class DataRecord
	{
		public DataRecord()
		{
		}
	}
}
