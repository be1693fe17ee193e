/// <summary>
/// Reports whether state is ready, exposes its context object, and resets it.
/// </summary>
internal interface IStateHandler
{
    bool IsReady();

    object GetContext();

    void Reset();
}
