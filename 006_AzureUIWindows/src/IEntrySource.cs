/// <summary>
/// Contract for an object that hands out an IEntryEditor through GetEditor.
/// </summary>
internal interface IEntrySource
{
    IEntryEditor GetEditor();
}
