/// <summary>
/// Fields a list can be sorted by: name, modification date or size.
/// </summary>
internal enum SortField
{
    Name = 0,
    DateModified = 1,
    Size = 2,
}
