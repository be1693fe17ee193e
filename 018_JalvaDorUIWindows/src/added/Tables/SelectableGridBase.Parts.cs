// Missing from the first commit: the member SelectableGridBase calls and does not hold: the column the selection
// anchor is set in when the grid has no current column (ShellPageBase answers its name column).
using System.Windows.Controls;

internal abstract partial class SelectableGridBase
{
    protected abstract DataGridColumn GetColumnForAnchor();
}
