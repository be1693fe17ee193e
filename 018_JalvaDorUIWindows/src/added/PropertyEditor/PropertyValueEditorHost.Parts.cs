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

internal sealed class BooleanValue2 : TypedValue
{
	private sbyte value;

	public BooleanValue2() : base(1) { }

	public sbyte GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = Convert.ToSByte(value); } }
}

internal sealed class ByteValue : TypedValue
{
	private byte value;

	public ByteValue() : base(6) { }

	public byte GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = Convert.ToByte(value); } }
}

internal sealed class FloatValue : TypedValue
{
	private float value;

	public FloatValue() : base(7) { }

	public float GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = Convert.ToSingle(value); } }
}

internal sealed class DoubleValue : TypedValue
{
	private double value;

	public DoubleValue() : base(12) { }

	public double GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = Convert.ToDouble(value); } }
}

internal sealed class PointerValue : TypedValue
{
	private IntPtr value;

	public PointerValue() : base(13) { }

	public IntPtr GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = value is IntPtr ? (IntPtr)value : new IntPtr(Convert.ToInt64(value)); } }
}

/// <summary>A value of any type, boxed.</summary>
internal sealed class BooleanValue : TypedValue
{
	private object value;

	public BooleanValue() : base(16) { }

	public object GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = value; } }
}

internal sealed class DecimalValue : TypedValue
{
	private decimal value;

	public DecimalValue() : base(17) { }

	public decimal GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = Convert.ToDecimal(value); } }
}

internal sealed class ConvertibleValue : TypedValue
{
	private IConvertible value;

	public ConvertibleValue() : base(19) { }

	public IConvertible GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = (IConvertible)value; } }
}

/// <summary>A Boolean: its readers take it through Convert.ToByte.</summary>
internal sealed class ByteValue2 : TypedValue
{
	private bool value;

	public ByteValue2() : base(21) { }

	public bool GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = Convert.ToBoolean(value); } }
}

internal sealed class CharValue : TypedValue
{
	private char value;

	public CharValue() : base(25) { }

	public char GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = Convert.ToChar(value); } }
}

internal sealed class DoubleValue2 : TypedValue
{
	private double value;

	public DoubleValue2() : base(26) { }

	public double GetValue() { return value; }

	public override object Content { get { return value; } set { this.value = Convert.ToDouble(value); } }
}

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
