/// <summary>
/// Editor contract: reports whether its value changed, returns that value as object, and resets.
/// </summary>
internal interface IEntryEditor
{
    bool IsModified();

    object GetValue();

    void Reset();
}
