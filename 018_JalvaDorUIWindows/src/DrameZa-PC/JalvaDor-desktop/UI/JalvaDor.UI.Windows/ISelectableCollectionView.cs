/// <summary>
/// Collection view host that can switch multiple selection on or off.
/// </summary>
internal interface ISelectableCollectionView : ICollectionViewHost
{
    void SetAllowMultipleSelection(bool allow);
}
