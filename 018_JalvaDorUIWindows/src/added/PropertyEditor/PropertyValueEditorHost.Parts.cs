// Missing from the first commit: what the obfuscator's left-overs in src/UI/JalvaDor.UI.Windows/PropertyEditing/
// PropertyValueEditorHost.cs stand on, written from what its classes call and override. TypedValue is the base of its
// typed values (ArrayVariant, ShortVariant, ULongVariant, and Int32Value and NativeUIntValue beside it): a value of one
// kind, the number each passes to its base, with a tag carried along, its content as an object, a copy of it and the
// assignment from a value of another kind. The kinds they read and no file holds follow, each with the type its
// readers' casts take. CacheBlock is a block BufferCache keeps, ChunkBase the base of StreamChunk (which overrides
// nothing of it), and Assign the lost half of BufferCache's CacheEntry.
using System;

internal abstract class TypedValue
{
	private readonly int kind;

	private object tag;

	protected TypedValue(int kind)
	{
		this.kind = kind;
	}

	public int GetKind()
	{
		return kind;
	}

	public object GetTag()
	{
		return tag;
	}

	public void SetTag(object value)
	{
		tag = value;
	}

	public abstract object Content { get; set; }

	public virtual TypedValue Clone()
	{
		return (TypedValue)MemberwiseClone();
	}

	public virtual TypedValue AssignFrom(TypedValue source)
	{
		SetTag(source.GetTag());
		Content = source.Content;
		return this;
	}
}

/// <summary>A kind whose content is one value of type T, converted to it when assigned.</summary>
internal abstract class ScalarValue<T> : TypedValue
{
	private readonly Func<object, T> convert;

	private T value;

	protected ScalarValue(int kind, Func<object, T> convert) : base(kind)
	{
		this.convert = convert;
	}

	public T GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = convert(value); } }
}

internal sealed class BooleanValue2 : ScalarValue<sbyte> { public BooleanValue2() : base(1, Convert.ToSByte) { } }

internal sealed class ByteValue : ScalarValue<byte> { public ByteValue() : base(6, Convert.ToByte) { } }

internal sealed class FloatValue : ScalarValue<float> { public FloatValue() : base(7, Convert.ToSingle) { } }

internal sealed class DoubleValue : ScalarValue<double> { public DoubleValue() : base(12, Convert.ToDouble) { } }

internal sealed class PointerValue : ScalarValue<IntPtr>
{
	public PointerValue() : base(13, value => value is IntPtr ? (IntPtr)value : new IntPtr(Convert.ToInt64(value))) { }
}

/// <summary>A value of any type, boxed.</summary>
internal sealed class BooleanValue : ScalarValue<object> { public BooleanValue() : base(16, value => value) { } }

internal sealed class DecimalValue : ScalarValue<decimal> { public DecimalValue() : base(17, Convert.ToDecimal) { } }

internal sealed class ConvertibleValue : ScalarValue<IConvertible> { public ConvertibleValue() : base(19, value => (IConvertible)value) { } }

/// <summary>A Boolean: its readers take it through Convert.ToByte.</summary>
internal sealed class ByteValue2 : ScalarValue<bool> { public ByteValue2() : base(21, Convert.ToBoolean) { } }

internal sealed class CharValue : ScalarValue<char> { public CharValue() : base(25, Convert.ToChar) { } }

internal sealed class DoubleValue2 : ScalarValue<double> { public DoubleValue2() : base(26, Convert.ToDouble) { } }

internal sealed class CacheBlock
{
	public int Key;

	public int Length;

	public DateTime LastAccess;

	public byte[] Data;
}

internal abstract class ChunkBase
{
}

internal sealed partial class BufferCache
{
	private sealed partial class CacheEntry
	{
		/// <summary>Holds a copy of the given bytes, and whether they are all there is.</summary>
		public void Assign(byte[] buffer, int offset, int count, bool complete)
		{
			data = new byte[count];
			Buffer.BlockCopy(buffer, offset, data, 0, count);
			this.complete = complete;
		}
	}
}
