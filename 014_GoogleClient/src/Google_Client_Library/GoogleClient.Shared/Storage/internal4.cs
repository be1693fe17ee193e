/// <summary>
/// Listing entry carrying one string, publicly readable but set only inside the assembly.
/// </summary>
sealed class StringValueHolder : ListingEntry
{
	private string value; public string GetValue() { return value; }
	internal void SetValue(string newValue) { value = newValue; }
}
