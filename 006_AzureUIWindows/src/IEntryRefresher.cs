/// <summary>
/// Single-method contract for something that can be asked to refresh.
/// </summary>
internal interface IEntryRefresher
{
    void Refresh();
}
