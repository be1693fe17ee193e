using System;
using System.Collections;

using JalvaDor.Contracts.Files.FileSystem.Provider;

using FSNT = JalvaDor.Contracts.Files.FileSystem.Provider.FileSystemNodeType;

internal sealed class FileNodeComparer : IComparer
{
	private ColumnSelection _sortInfo;

	public FileNodeComparer() { }

	public ColumnSelection GetSortKey()
	{
		return _sortInfo;
	}

	public void SetSortKey(ColumnSelection value)
	{
		_sortInfo = value;
	}

	public int Compare(object c1, object c2)
	{
		int result = Compare(c1, c2, GetSortKey());

		if (result == 0 && GetSortKey().Column != SortField.Name)
			result = Compare(c1, c2, new ColumnSelection(SortField.Name, GetSortKey().IsSelected()));

		return result;
	}

	private static int Compare(object c1, object c2, ColumnSelection sortInfo)
	{
		IFileSystemNode n1 = (IFileSystemNode)c1;
		IFileSystemNode n2 = (IFileSystemNode)c2;

		if (n1.Name.Equals(ResourceStrings.GetString(1711088533), StringComparison.OrdinalIgnoreCase) &&
			n2.Name.Equals(ResourceStrings.GetString(1711088533), StringComparison.OrdinalIgnoreCase))
		{
			return 0;
		}
		else if (n1.Name.Equals(ResourceStrings.GetString(1711088533), StringComparison.OrdinalIgnoreCase))
			return -1;
		else if (n2.Name.Equals(ResourceStrings.GetString(1711088533), StringComparison.OrdinalIgnoreCase))
			return 1;

		if (n2.NodeType == FSNT.Container && n1.NodeType == FSNT.File)
			return 1;
		else if (n1.NodeType == FSNT.Container && n2.NodeType == FSNT.File)
			return -1;

		switch (sortInfo.Column)
		{
			case SortField.Name:
			{
				return sortInfo.IsSelected() ? StringComparer.OrdinalIgnoreCase.Compare(n2.Name, n1.Name) : StringComparer.OrdinalIgnoreCase.Compare(n1.Name, n2.Name);
			}

			case SortField.DateModified:
			{
				if (n1.LastModificationTimeUtc == null)
				{
					if (n2.LastModificationTimeUtc != null)
						return sortInfo.IsSelected() ? 1 : -1;
					else
						return 0;
				}
				else if (n2.LastModificationTimeUtc == null)
					return sortInfo.IsSelected() ? -1 : 1;

				else
					return sortInfo.IsSelected() ? (n2.LastModificationTimeUtc.Value.CompareTo(n1.LastModificationTimeUtc.Value)) : (n1.LastModificationTimeUtc.Value.CompareTo(n2.LastModificationTimeUtc.Value));
			}

			case SortField.Size:
			{
				if (n1.NodeType == FSNT.Container)
					return StringComparer.OrdinalIgnoreCase.Compare(n1.Name, n2.Name);

				long n1eval = n1.Size == null ? -1 : n1.Size.Value;
				long n2eval = n2.Size == null ? -1 : n2.Size.Value;

				return sortInfo.IsSelected() ? (n2eval.CompareTo(n1eval)) : (n1eval.CompareTo(n2eval));
			}
		}

		throw new Exception();
	}
}
