/// <summary>
/// Immutable wrapper giving an int its own type; Value is fixed at construction.
/// </summary>
[ValueMarker]
internal struct Handle
{
    public readonly int Value;

    public Handle(int value)
    {
        Value = value;
    }
}
