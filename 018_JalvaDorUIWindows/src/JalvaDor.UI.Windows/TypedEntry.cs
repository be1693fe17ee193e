using System;

internal abstract class TypedEntry : UnsupportedValue
{
	private Type _entryType;

	public abstract object GetValue2();

	public abstract void SetValue2(object value);

	public abstract bool MatchesEntry(TypedEntry entry);

	public TypedEntry(int value)
		: base(value)
	{
	}

	public Type GetEntryType()
	{
		return _entryType;
	}

	public void SetEntryType(Type value)
	{
		_entryType = value;
	}
}
