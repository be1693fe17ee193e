/*
 * Chooses between default and normalized comparison of node IDs.
 */
namespace JalvaDor.Contracts.FileSystem.Provider
{
	public enum IDComparisonType
	{
		Default = 0,
		Normalized = 1
	}
}
