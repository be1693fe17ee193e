/*
 * How far a child listing goes: direct children only, all children, or a flat listing.
 */
namespace JalvaDor.Contracts.FileSystem.Provider
{
	public enum FileSystemChildNodeRetrievalMode
	{
		DirectChildrenOnly = 0,
		AllChildren = 1,
		FlatListing = 2
	}
}
