/// <summary>
/// Pairs a sort field with a selected flag that is fixed at construction, and compares instances by
/// value: two selections are equal when both the column and the flag match, through Equals and the
/// == and != operators.
/// </summary>
internal sealed class ColumnSelection
{
    public ColumnSelection(SortField column, bool isSelected)
    {
        Column = column;
        SetSelected(isSelected);
    }

    public SortField Column { get; private set; }

    public bool IsSelected()
    {
        return isSelected;
    }

    private void SetSelected(bool value)
    {
        isSelected = value;
    }

    public override bool Equals(object obj)
    {
        if ((object)this == obj)
            return true;

        ColumnSelection other = obj as ColumnSelection;
        if (other == null)
            return false;

        // Equality needs both parts, so the same column with a different flag counts as a
        // different selection.
        return other.Column == Column && other.IsSelected() == IsSelected();
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static bool operator ==(ColumnSelection first, ColumnSelection second)
    {
        if ((object)first == (object)second)
            return true;

        // Both-null is already caught by the reference check above, so reaching here with a null
        // first means only one side is null.
        if ((object)first == null)
            return false;

        return first.Equals(second);
    }

    public static bool operator !=(ColumnSelection first, ColumnSelection second)
    {
        return !(first == second);
    }

    private bool isSelected;
}
