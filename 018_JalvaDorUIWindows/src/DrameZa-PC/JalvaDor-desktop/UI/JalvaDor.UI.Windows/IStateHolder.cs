/// <summary>
/// Reports whether state is pending, returns that state, and resets it.
/// </summary>
internal interface IStateHolder
{
    bool HasPendingState();

    object GetState();

    void ResetState();
}
