/// <summary>
/// Supplies the handler through which callers query and reset state.
/// </summary>
internal interface IStateProvider
{
    IStateHandler GetStateHandler();
}
