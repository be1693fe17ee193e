/// <summary>
/// Builds a node's ID from its path, a separator, Y/N flags for read-only then hidden, the size,
/// another separator and the modification time, using a resource string for missing values.
/// Example: a read-only node that is not hidden gives YN.
/// </summary>
static class NodeIdentityExtensions
{
	public static void AssignId (this FtpNode node)
	{
		var flags = new char [2];
		flags [0] = node.GetReadOnly () ? 'Y' : 'N';
		flags [1] = node.GetHidden () ? 'Y' : 'N';

		string size = node.Size.HasValue ? node.Size.ToString () : ResourceStrings.GetString (-1251514534);
		string modified = node.LastModificationTimeUtc.HasValue ? node.LastModificationTimeUtc.ToString () : ResourceStrings.GetString (-1251514534);

		node.ID = node.Path + ResourceStrings.GetString (-1251514271) + new string (flags) + size + ResourceStrings.GetString (-1251514290) + modified;
	}
}
