// Added: the piece of NodeTreeHelpers that the first commit lacks.
static partial class NodeTreeHelpers
{
	/// <summary>A sibling counts when it is one of the asked nodes (a leaf), not an ancestor added on the way up.</summary>
	static bool ShouldCountSibling (TreeNode node) => node.Children == null;
}
