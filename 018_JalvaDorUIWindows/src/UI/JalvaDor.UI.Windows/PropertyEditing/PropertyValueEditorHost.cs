/*
 * Holds helpers for the Windows property editors and file operations. A modal-only editor host,
 * typed value wrappers that convert between kinds, event argument holders, a two-part byte cache,
 * an offset adorner, a type-similarity scorer, a converter adapter, an operation description with
 * validation, and a directory-creation flow that runs a dialog and then a bulk operation
 * controller. BufferCache keeps two separate stores, each behind its own lock: fixed block slots
 * replaced by oldest access, and weakly referenced entries held alive by a small ring. Both stores
 * are built lazily on the first Store or Put.
 */
using System;
using System.Windows;
using JalvaDor.Contracts.PropertyEditor;

/// <summary>
/// Editor host that can only show modal UI; the drop-down and inline members all throw
/// NotSupportedException.
/// </summary>
internal sealed class WindowValueEditorHost : IPropertyValueEditorHost
{
	private PropertyItem propertyItem;

	private Window ownerWindow;

	public WindowValueEditorHost()
	{
	}

	public PropertyItem PropertyItem
	{
		get
		{
			return propertyItem;
		}
		set
		{
			propertyItem = value;
		}
	}

	public Window GetOwnerWindow()
	{
		return ownerWindow;
	}

	/// <summary>
	/// The owner must be set before ShowModalUi, because that method reads it back through
	/// GetOwnerWindow; otherwise the dialog opens with no owner.
	/// </summary>
	public void SetOwnerWindow(Window window)
	{
		ownerWindow = window;
	}

	/// <summary>
	/// The ui object must be a Window, or the cast throws InvalidCastException; ShowDialog blocks
	/// until the window closes.
	/// </summary>
	public void ShowModalUi(object ui)
	{
		Window window = (Window)ui;
		window.Owner = GetOwnerWindow();
		window.ShowDialog();
	}

	public void ShowDropDownUi(object[] ui)
	{
		throw new NotSupportedException();
	}

	public void HideDropDownUi()
	{
		throw new NotSupportedException();
	}

	public void ShowInlineUi(object ui)
	{
		throw new NotSupportedException();
	}

	public void HideInlineUi()
	{
		throw new NotSupportedException();
	}
}

/// <summary>
/// Value wrapper for a System.Array; passing 2 to the base marks the kind that AssignFrom matches
/// in its own case 2.
/// </summary>
internal sealed class ArrayVariant : TypedValue
{
	private System.Array array;

	public ArrayVariant()
		: base(2)
	{
	}

	public System.Array GetArray()
	{
		return array;
	}

	public void SetArray(System.Array value)
	{
		array = value;
	}

	public override object Content
	{
		get
		{
			return GetArray();
		}
		set
		{
			SetArray((System.Array)value);
		}
	}

	/// <summary>
	/// The copy shares the same array instance with this value; only the reference is copied.
	/// </summary>
	public override TypedValue Clone()
	{
		ArrayVariant copy = new ArrayVariant();
		copy.SetArray(array);
		copy.SetTag(GetTag());
		return copy;
	}

	/// <summary>
	/// The tag is copied before the kind switch, so an unsupported kind still replaces this value's
	/// tag before ArgumentOutOfRangeException is thrown.
	/// </summary>
	public override TypedValue AssignFrom(TypedValue source)
	{
		this.SetTag(source.GetTag());
		switch (source.GetKind())
		{
		case 2:
			SetArray(((ArrayVariant)source).GetArray());
			break;
		case 16:
			SetArray((System.Array)((BooleanValue)source).GetValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}

/// <summary>
/// The setters are private, so the value, id and tags are fixed at construction; GetTags returns
/// the stored array itself, so changes made through it are seen by every reader.
/// </summary>
internal sealed class IdentifiedEventArgs : EventArgs
{
	private object value;

	private System.Guid id;

	private string[] tags;

	public IdentifiedEventArgs(object value, System.Guid id, string[] tags)
	{
		SetValue(value);
		SetId(id);
		SetTags(tags);
	}

	public object GetValue()
	{
		return value;
	}

	private void SetValue(object value)
	{
		this.value = value;
	}

	public System.Guid GetId()
	{
		return id;
	}

	private void SetId(System.Guid value)
	{
		id = value;
	}

	public string[] GetTags()
	{
		return tags;
	}

	private void SetTags(string[] value)
	{
		tags = value;
	}
}

internal sealed partial class BufferCache
{
	/// <summary>
	/// Fixed set of metrics.Depth reusable slots; a slot whose Data is still null has never been
	/// filled.
	/// </summary>
	private CacheBlock[] blocks;

	/// <summary>
	/// Maps a key to its slot; a null value is a tombstone for a key whose slot was handed to
	/// another key.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, CacheBlock> blockIndex;

	/// <summary>
	/// Volatile so the unlocked check in EnsureInitialized and TryGet sees a fully built cache once
	/// it reads true.
	/// </summary>
	private volatile bool initialized;

	private BoxMetrics metrics;

	/// <summary>
	/// Weakly held entries keyed by id; the ring in recentEntries keeps the most recently used ones
	/// from being collected.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, System.WeakReference> entries;

	private readonly object syncRoot = new object();

	/// <summary>
	/// Guards entries and recentEntries only; the blocks and blockIndex are guarded by syncRoot, so
	/// the two stores never block each other.
	/// </summary>
	private object entrySyncRoot;

	/// <summary>
	/// Entry count at which Put rebuilds the dictionary without dead references; it starts at
	/// metrics.Padding.
	/// </summary>
	private int purgeThreshold;

	private object[] recentEntries;

	private int recentIndex;

	public BufferCache(BoxMetrics metrics)
	{
		this.metrics = metrics;
	}

	/// <summary>
	/// Double-checked initialization: the unlocked read skips the lock once built, and the second
	/// check inside the lock stops two racing threads from building twice.
	/// </summary>
	private void EnsureInitialized()
	{
		if (initialized)
		{
			return;
		}
		object lockObject = syncRoot;
		System.Threading.Monitor.Enter(lockObject);
		try
		{
			if (initialized)
			{
				return;
			}
			blocks = new CacheBlock[metrics.Depth];
			for (int i = 0; i < metrics.Depth; i++)
			{
				blocks[i] = new CacheBlock();
			}
			blockIndex = new System.Collections.Generic.Dictionary<int, CacheBlock>();
			entries = new System.Collections.Generic.Dictionary<int, System.WeakReference>();
			entrySyncRoot = new object();
			purgeThreshold = metrics.Padding;
			recentEntries = new object[metrics.Spacing];
			initialized = true;
		}
		finally
		{
			System.Threading.Monitor.Exit(lockObject);
		}
	}

	/// <summary>
	/// Adds a block or refreshes it; the caller's block must carry at least metrics.Width bytes,
	/// because CopyBlock copies that many.
	/// </summary>
	public void Store(CacheBlock block)
	{
		EnsureInitialized();
		CacheBlock slot;
		int index;
		object lockObject = syncRoot;
		System.Threading.Monitor.Enter(lockObject);
		try
		{
			// A key already present only has its slot's LastAccess updated; the data is not copied
			// again.
			if (blockIndex.TryGetValue(block.Key, out slot) && slot != null)
			{
				slot.LastAccess = block.LastAccess;
				return;
			}
			// Linear scan for the slot with the earliest LastAccess. With Depth 3 and times 5, 2
			// and 9, slot 1 is reused. Depth must be at least 1, since blocks[0] is read
			// unconditionally.
			int oldest = 0;
			System.DateTime oldestTime = blocks[0].LastAccess;
			for (index = 1; index < metrics.Depth; index++)
			{
				if (blocks[index].LastAccess < oldestTime)
				{
					oldest = index;
					oldestTime = blocks[index].LastAccess;
				}
			}
			slot = blocks[oldest];
			// A never-used slot gets its buffer allocated here. A used slot leaves its old key as
			// a tombstone, so TryGet misses that key from now on.
			if (slot.Data == null)
			{
				slot.Data = new byte[metrics.Width];
			}
			else
			{
				blockIndex[slot.Key] = null;
			}
			CopyBlock(block, slot);
			blockIndex[slot.Key] = slot;
			// Tombstones build up as slots are reused. With Depth 4 the sweep runs once the index
			// holds 9 keys; at most 4 are live, so at least 5 tombstones are removed.
			if (blockIndex.Count > metrics.Depth * 2)
			{
				RemoveEmptySlots();
			}
		}
		finally
		{
			System.Threading.Monitor.Exit(lockObject);
		}
	}

	/// <summary>
	/// Keys are gathered first and removed afterwards, because removing from a Dictionary while
	/// enumerating it throws.
	/// </summary>
	private void RemoveEmptySlots()
	{
		System.Collections.Generic.Dictionary<int, CacheBlock> index = blockIndex;
		System.Collections.Generic.List<int> emptyKeys = new System.Collections.Generic.List<int>();
		foreach (System.Collections.Generic.KeyValuePair<int, CacheBlock> pair in index)
		{
			if (pair.Value == null)
			{
				emptyKeys.Add(pair.Key);
			}
		}
		foreach (int key in emptyKeys)
		{
			index.Remove(key);
		}
	}

	/// <summary>
	/// Returns false without locking before the first Store or Put. The block passed in must
	/// already have a Data buffer of metrics.Width bytes to receive the copy.
	/// </summary>
	public bool TryGet(int key, ref CacheBlock block)
	{
		if (!initialized)
		{
			return false;
		}
		object lockObject = syncRoot;
		System.Threading.Monitor.Enter(lockObject);
		try
		{
			CacheBlock cached;
			if (blockIndex.TryGetValue(key, out cached) && cached != null)
			{
				// The cached block is the copy source, so CopyBlock stamps it with the current
				// time; a hit therefore also protects the slot from the next eviction.
				CopyBlock(cached, block);
				return true;
			}
		}
		finally
		{
			System.Threading.Monitor.Exit(lockObject);
		}
		return false;
	}

	/// <summary>
	/// The source's LastAccess is set to UtcNow before it is copied, so the target always ends up
	/// as the newest slot and the caller's own block is also re-stamped.
	/// </summary>
	private void CopyBlock(CacheBlock source, CacheBlock target)
	{
		source.LastAccess = System.DateTime.UtcNow;
		target.Key = source.Key;
		target.Length = source.Length;
		target.LastAccess = source.LastAccess;
		System.Buffer.BlockCopy(source.Data, 0, target.Data, 0, metrics.Width);
	}

	/// <summary>
	/// Ring of strong references of metrics.Spacing size. An entry already in the ring is left
	/// where it is; otherwise it overwrites the oldest position. With size 3 and entries A, B, C,
	/// D, D replaces A at index 0.
	/// </summary>
	private void KeepAlive(object entry)
	{
		for (int i = 0; i < recentEntries.Length; i++)
		{
			if (recentEntries[i] == entry)
			{
				return;
			}
		}
		recentEntries[recentIndex] = entry;
		recentIndex++;
		if (recentIndex == recentEntries.Length)
		{
			recentIndex = 0;
		}
	}

	/// <summary>
	/// After a purge the threshold becomes twice the survivors, with a floor of 10. Seven live
	/// entries give 14, and three give 10. This keeps rebuilds rare as the dictionary grows.
	/// </summary>
	private void PurgeDeadEntries()
	{
		if (entries.Count >= purgeThreshold)
		{
			System.Collections.Generic.Dictionary<int, System.WeakReference> alive = new System.Collections.Generic.Dictionary<int, System.WeakReference>();
			foreach (System.Collections.Generic.KeyValuePair<int, System.WeakReference> pair in entries)
			{
				if (pair.Value.IsAlive)
				{
					alive.Add(pair.Key, pair.Value);
				}
			}
			entries = alive;
			purgeThreshold = System.Math.Max(alive.Count * 2, 10);
		}
	}

	/// <summary>
	/// Stores bytes under a key. A live entry is only reassigned when the new count is larger than
	/// its data, so a shorter later write never replaces longer data.
	/// </summary>
	public void Put(int key, byte[] buffer, int offset, int count, bool complete)
	{
		EnsureInitialized();
		object lockObject = entrySyncRoot;
		System.Threading.Monitor.Enter(lockObject);
		try
		{
			System.WeakReference reference;
			CacheEntry entry = null;
			if (entries.TryGetValue(key, out reference))
			{
				entry = reference.Target as CacheEntry;
			}
			if (entry != null)
			{
				if (entry.data.Length < count)
				{
					entry.Assign(buffer, offset, count, complete);
				}
			}
			else
			{
				// Dead references are purged only on this insert path, and before the new entry is
				// added, so the new entry is never counted as dead.
				PurgeDeadEntries();
				entry = new CacheEntry(buffer, offset, count, complete);
				entries[key] = new System.WeakReference(entry);
			}
			// Both new and reused entries go into the ring, which keeps the weak reference alive
			// for a while after use.
			KeepAlive((object)entry);
		}
		finally
		{
			System.Threading.Monitor.Exit(lockObject);
		}
	}

	/// <summary>
	/// Copies the start of a cached entry into the caller's buffer. A missing or collected entry
	/// returns false with copied left at 0.
	/// </summary>
	public bool TryCopy(int key, byte[] buffer, int offset, int count, out int copied)
	{
		copied = 0;
		if (!initialized)
		{
			return false;
		}
		object lockObject = entrySyncRoot;
		System.Threading.Monitor.Enter(lockObject);
		try
		{
			System.WeakReference reference;
			if (!entries.TryGetValue(key, out reference))
			{
				return false;
			}
			CacheEntry entry = reference.Target as CacheEntry;
			if (entry == null)
			{
				return false;
			}
			int available = entry.data.Length;
			copied = count;
			// A shorter entry is served only when it is marked complete. A complete 100-byte entry
			// asked for 150 bytes copies 100; an incomplete one returns false. A longer entry
			// copies just count bytes.
			if (available < count)
			{
				if (!entry.complete)
				{
					return false;
				}
				copied = available;
			}
			System.Buffer.BlockCopy(entry.data, 0, buffer, offset, copied);
			KeepAlive((object)entry);
			return true;
		}
		finally
		{
			System.Threading.Monitor.Exit(lockObject);
		}
	}

	private sealed partial class CacheEntry
	{
		public byte[] data;

		public bool complete;

		public CacheEntry()
		{
		}

		/// <summary>
		/// Both constructors leave filling the fields to Assign.
		/// </summary>
		public CacheEntry(byte[] buffer, int offset, int count, bool complete)
		{
			Assign(buffer, offset, count, complete);
		}
	}
}

/// <summary>
/// Adorner that draws a shared visual resource next to the adorned element, shifted by a settable
/// offset.
/// </summary>
internal sealed class MirrorAdorner : System.Windows.Documents.Adorner
{
	private System.Windows.UIElement visual;

	private System.Windows.Point offset;

	public MirrorAdorner(System.Windows.UIElement adornedElement)
		: base(adornedElement)
	{
		// Hit testing is off, so mouse input reaches the elements under the adorner.
		IsHitTestVisible = false;
	}

	private void EnsureVisual()
	{
		if (visual == null)
		{
			// The visual is looked up once by resource key from the main window and then cached;
			// that window must exist and be able to resolve the key.
			visual = (System.Windows.UIElement)System.Windows.Application.Current.MainWindow.FindResource(ResourceStrings.GetString(1711083126));
		}
	}

	public System.Windows.Point GetOffset()
	{
		return offset;
	}

	/// <summary>
	/// Setting the same offset again does nothing; a new offset asks the adorner layer to update so
	/// the new transform is applied.
	/// </summary>
	public void SetOffset(System.Windows.Point value)
	{
		if (offset == value)
		{
			return;
		}
		offset = value;
		UpdateAdornerLayer();
	}

	protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
	{
		base.OnRender(drawingContext);
		EnsureVisual();
		System.Windows.Size size = visual.DesiredSize;
		System.Windows.Media.VisualBrush brush = new System.Windows.Media.VisualBrush(visual);
		// The visual is painted through a VisualBrush in a rectangle that starts at x 0 and is
		// centered vertically on the adorner's origin. A height of 20 spans y from -10 to 10.
		drawingContext.DrawRectangle(brush, null, new System.Windows.Rect(0.0, (0.0 - size.Height) / 2.0, size.Width, size.Height));
	}

	public override System.Windows.Media.GeneralTransform GetDesiredTransform(System.Windows.Media.GeneralTransform transform)
	{
		// The offset translation is placed after the base transform, so the shift is applied in
		// the adorner layer's coordinates.
		return new System.Windows.Media.GeneralTransformGroup
		{
			Children = { base.GetDesiredTransform(transform), new System.Windows.Media.TranslateTransform(GetOffset().X, GetOffset().Y) }
		};
	}

	protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
	{
		EnsureVisual();
		visual.Measure(constraint);
		return visual.DesiredSize;
	}

	private void UpdateAdornerLayer()
	{
		// Parent is an AdornerLayer only after the adorner has been added to one; before that the
		// update is skipped.
		System.Windows.Documents.AdornerLayer layer = base.Parent as System.Windows.Documents.AdornerLayer;
		if (layer != null)
		{
			layer.Update(base.AdornedElement);
		}
	}
}

internal sealed class DisplayName
{
	private string text;

	public DisplayName()
	{
	}

	public string GetText()
	{
		return text;
	}

	public void SetText(string value)
	{
		text = value;
	}

	/// <summary>
	/// Returns the stored text, which is null until SetText is called.
	/// </summary>
	public override string ToString()
	{
		return GetText();
	}
}

/// <summary>
/// Int16 value wrapper; passing 22 to the base matches the case 22 in AssignFrom that reads another
/// ShortVariant.
/// </summary>
internal sealed class ShortVariant : TypedValue
{
	private short value;

	public ShortVariant()
		: base(22)
	{
	}

	public short GetValue()
	{
		return value;
	}

	public void SetValue(short value)
	{
		this.value = value;
	}

	public override object Content
	{
		get
		{
			return GetValue();
		}
		set
		{
			// The explicit casts truncate in an unchecked context, so an int of 70000 becomes
			// 4464. Types not listed go through Convert.ToInt16, which throws OverflowException
			// when the value is out of range.
			if (value is int)
			{
				SetValue((short)(int)value);
				return;
			}
			if (value is long)
			{
				SetValue((short)(long)value);
				return;
			}
			if (value is ushort)
			{
				SetValue((short)(ushort)value);
				return;
			}
			if (value is uint)
			{
				SetValue((short)(uint)value);
				return;
			}
			if (value is ulong)
			{
				SetValue((short)(ulong)value);
				return;
			}
			if (value is float)
			{
				SetValue((short)(float)value);
				return;
			}
			if (value is double)
			{
				SetValue((short)(double)value);
				return;
			}
			SetValue(System.Convert.ToInt16(value));
		}
	}

	public override TypedValue Clone()
	{
		ShortVariant copy = new ShortVariant();
		copy.SetValue(value);
		copy.SetTag(GetTag());
		return copy;
	}

	/// <summary>
	/// The tag is copied first, so an unknown kind throws after the tag has already changed. Kinds
	/// 19 and 16 use Convert.ToInt16, which throws on overflow; the other numeric kinds use casts.
	/// </summary>
	public override TypedValue AssignFrom(TypedValue source)
	{
		this.SetTag(source.GetTag());
		switch (source.GetKind())
		{
		case 21:
			SetValue((short)System.Convert.ToByte(((ByteValue2)source).GetValue()));
			break;
		case 1:
			SetValue((short)((BooleanValue2)source).GetValue());
			break;
		case 6:
			SetValue((short)((ByteValue)source).GetValue());
			break;
		case 22:
			SetValue(((ShortVariant)source).GetValue());
			break;
		case 23:
			SetValue((short)((Int32Value)source).Value);
			break;
		case 26:
			SetValue((short)((DoubleValue2)source).GetValue());
			break;
		case 19:
			SetValue(System.Convert.ToInt16(((ConvertibleValue)source).GetValue()));
			break;
		case 7:
			SetValue((short)((FloatValue)source).GetValue());
			break;
		case 12:
			SetValue((short)((DoubleValue)source).GetValue());
			break;
		case 14:
			SetValue((short)((ULongVariant)source).GetValue());
			break;
		case 17:
			// Converting a decimal to short always checks the range, so a decimal outside Int16
			// throws OverflowException here.
			SetValue((short)((DecimalValue)source).GetValue());
			break;
		case 25:
			SetValue((short)((CharValue)source).GetValue());
			break;
		case 13:
			SetValue((short)(int)(System.IntPtr)((PointerValue)source).GetValue());
			break;
		case 16:
			SetValue(System.Convert.ToInt16(((BooleanValue)source).GetValue()));
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}

internal sealed class ObjectEventArgs : EventArgs
{
	private object value;

	public ObjectEventArgs()
	{
	}

	public object GetValue()
	{
		return value;
	}

	public void SetValue(object value)
	{
		this.value = value;
	}
}

/// <summary>
/// Scores how closely two types match structurally. Higher scores come from more generic arguments
/// that match.
/// </summary>
internal static class TypeMatcher
{
	/// <summary>
	/// Identical types, including two nulls, return true with a score of 1. By-ref, pointer and
	/// array types must agree in shape, and arrays also in rank, before their element types are
	/// compared, which gives the element's score.
	/// </summary>
	public static bool Match(System.Type left, System.Type right, out int score)
	{
		score = 0;
		if (left == right)
		{
			score = 1;
			return true;
		}
		if (left == null || right == null)
		{
			return false;
		}
		if (left.IsByRef)
		{
			if (!right.IsByRef)
			{
				return false;
			}
			return Match(left.GetElementType(), right.GetElementType(), out score);
		}
		if (right.IsByRef)
		{
			return false;
		}
		if (left.IsPointer)
		{
			if (!right.IsPointer)
			{
				return false;
			}
			return Match(left.GetElementType(), right.GetElementType(), out score);
		}
		if (right.IsPointer)
		{
			return false;
		}
		if (left.IsArray)
		{
			if (!right.IsArray)
			{
				return false;
			}
			if (left.GetArrayRank() != right.GetArrayRank())
			{
				return false;
			}
			return Match(left.GetElementType(), right.GetElementType(), out score);
		}
		if (right.IsArray)
		{
			return false;
		}
		if (left.IsGenericType != right.IsGenericType)
		{
			return false;
		}
		// The generic definitions must be equal, but arguments that differ do not cause a failure;
		// they simply add nothing. Dictionary<int,string> against Dictionary<int,object> scores 1
		// for int plus 1, giving 2. List<> against List<int> scores 1.
		if (left.IsGenericType)
		{
			System.Type leftDefinition = (left.IsGenericTypeDefinition ? left : left.GetGenericTypeDefinition());
			System.Type rightDefinition = (right.IsGenericTypeDefinition ? right : right.GetGenericTypeDefinition());
			if (leftDefinition != rightDefinition)
			{
				return false;
			}
			System.Type[] leftArguments = left.GetGenericArguments();
			System.Type[] rightArguments = right.GetGenericArguments();
			if (leftArguments.Length != rightArguments.Length)
			{
				return false;
			}
			for (int i = 0; i < leftArguments.Length; i++)
			{
				if (Match(leftArguments[i], rightArguments[i], out var argumentScore))
				{
					score += argumentScore;
				}
			}
		}
		else if (left != right)
		{
			return false;
		}
		score++;
		return true;
	}
}

/// <summary>
/// Adapts one IValueConverter for a multi-binding: the first value is converted, and the second,
/// when present, is used as the converter parameter.
/// </summary>
[System.Windows.Markup.ContentProperty("Converter")]
internal sealed class ChainedMultiValueConverter : System.Windows.Data.IMultiValueConverter
{
	private System.Windows.Data.IValueConverter converter;

	private object converterParameter;

	public ChainedMultiValueConverter()
	{
	}

	public System.Windows.Data.IValueConverter GetConverter()
	{
		return converter;
	}

	public void SetConverter(System.Windows.Data.IValueConverter value)
	{
		converter = value;
	}

	/// <summary>
	/// The incoming parameter argument is ignored. The second bound value is stored in
	/// converterParameter and reused by later calls, including ConvertBack. An empty values array
	/// throws IndexOutOfRangeException.
	/// </summary>
	public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		if (GetConverter() == null)
		{
			return values[0];
		}
		if (values.Length > 1)
		{
			converterParameter = values[1];
		}
		return GetConverter().Convert(values[0], targetType, converterParameter, culture);
	}

	/// <summary>
	/// Always returns a one-element array, converted to targetTypes[0] with the last stored
	/// parameter; with no converter the value passes through unchanged.
	/// </summary>
	public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
	{
		if (GetConverter() == null)
		{
			return new object[1] { value };
		}
		return new object[1] { GetConverter().ConvertBack(value, targetTypes[0], converterParameter, culture) };
	}
}

/// <summary>
/// Description of an operation run either synchronously or asynchronously, with retry settings, a
/// completion callback and a stop handler; Validate checks the required parts.
/// </summary>
internal sealed class OperationDefinition<T>
{
	private string name;

	private object tag;

	private string key;

	private object state;

	private int retryCount;

	private int retryDelay;

	private System.Func<T> syncWork;

	private System.Func<System.Threading.Tasks.Task<T>> asyncWork;

	private System.Action completion;

	private System.Action<JalvaDor.Contracts.Operations.OperationStopEventArgs<T>> stopHandler;

	public OperationDefinition()
	{
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public object GetTag()
	{
		return tag;
	}

	public void SetTag(object value)
	{
		tag = value;
	}

	public string GetKey()
	{
		return key;
	}

	public void SetKey(string value)
	{
		key = value;
	}

	public object GetState()
	{
		return state;
	}

	public void SetState(object value)
	{
		state = value;
	}

	public int GetRetryCount()
	{
		return retryCount;
	}

	public void SetRetryCount(int value)
	{
		retryCount = value;
	}

	public int GetRetryDelay()
	{
		return retryDelay;
	}

	public void SetRetryDelay(int value)
	{
		retryDelay = value;
	}

	public System.Func<T> GetSyncWork()
	{
		return syncWork;
	}

	public void SetSyncWork(System.Func<T> value)
	{
		syncWork = value;
	}

	public System.Func<System.Threading.Tasks.Task<T>> GetAsyncWork()
	{
		return asyncWork;
	}

	public void SetAsyncWork(System.Func<System.Threading.Tasks.Task<T>> value)
	{
		asyncWork = value;
	}

	public System.Action GetCompletion()
	{
		return completion;
	}

	public void SetCompletion(System.Action value)
	{
		completion = value;
	}

	public System.Action<JalvaDor.Contracts.Operations.OperationStopEventArgs<T>> GetStopHandler()
	{
		return stopHandler;
	}

	public void SetStopHandler(System.Action<JalvaDor.Contracts.Operations.OperationStopEventArgs<T>> value)
	{
		stopHandler = value;
	}

	/// <summary>
	/// Requires a name, at least one of tag or key, at least one of the sync or async work, and a
	/// retry count and delay that are not negative. The first rule that fails throws
	/// InvalidOperationException.
	/// </summary>
	public void Validate()
	{
		if (GetName() == null)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711093797));
		}
		if (GetTag() == null && GetKey() == null)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711093978));
		}
		if (GetSyncWork() == null && GetAsyncWork() == null)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711093892));
		}
		if (GetRetryCount() < 0)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711094085));
		}
		if (GetRetryDelay() < 0)
		{
			throw new System.InvalidOperationException(ResourceStrings.GetString(1711094085));
		}
	}
}

/// <summary>
/// UInt64 value wrapper; passing 14 to the base matches the case 14 in AssignFrom that reads
/// another ULongVariant.
/// </summary>
internal sealed class ULongVariant : TypedValue
{
	private ulong value;

	public ULongVariant()
		: base(14)
	{
	}

	public ulong GetValue()
	{
		return value;
	}

	public void SetValue(ulong value)
	{
		this.value = value;
	}

	public override object Content
	{
		get
		{
			return GetValue();
		}
		set
		{
			// The casts from signed types wrap negatives in an unchecked context, so a short of -1
			// becomes 18446744073709551615. Convert.ToUInt64, used for the other types, throws
			// OverflowException on negatives instead.
			if (value is short)
			{
				SetValue((ulong)(short)value);
				return;
			}
			if (value is int)
			{
				SetValue((ulong)(int)value);
				return;
			}
			if (value is long)
			{
				SetValue((ulong)(long)value);
				return;
			}
			if (value is float)
			{
				SetValue((ulong)(float)value);
				return;
			}
			if (value is double)
			{
				SetValue((ulong)(double)value);
				return;
			}
			SetValue(System.Convert.ToUInt64(value));
		}
	}

	public override TypedValue Clone()
	{
		ULongVariant copy = new ULongVariant();
		copy.SetValue(value);
		copy.SetTag(GetTag());
		return copy;
	}

	/// <summary>
	/// The tag changes before the kind switch, so an unknown kind throws with the new tag already
	/// set. The pointer kind is read as a signed long and then reinterpreted as unsigned.
	/// </summary>
	public override TypedValue AssignFrom(TypedValue source)
	{
		this.SetTag(source.GetTag());
		switch (source.GetKind())
		{
		case 21:
			SetValue((ulong)System.Convert.ToByte(((ByteValue2)source).GetValue()));
			break;
		case 1:
			SetValue((ulong)((BooleanValue2)source).GetValue());
			break;
		case 22:
			SetValue((ulong)((ShortVariant)source).GetValue());
			break;
		case 23:
			SetValue((ulong)((Int32Value)source).Value);
			break;
		case 6:
			SetValue((ulong)((ByteValue)source).GetValue());
			break;
		case 7:
			SetValue((ulong)((FloatValue)source).GetValue());
			break;
		case 12:
			SetValue((ulong)((DoubleValue)source).GetValue());
			break;
		case 26:
			SetValue((ulong)((DoubleValue2)source).GetValue());
			break;
		case 14:
			SetValue(((ULongVariant)source).GetValue());
			break;
		case 19:
			SetValue(System.Convert.ToUInt64(((ConvertibleValue)source).GetValue()));
			break;
		case 16:
			SetValue(System.Convert.ToUInt64(((BooleanValue)source).GetValue()));
			break;
		case 13:
			SetValue((ulong)(long)(System.IntPtr)((PointerValue)source).GetValue());
			break;
		case 24:
			SetValue((ulong)(System.UIntPtr)((NativeUIntValue)source).GetNativeValue());
			break;
		case 25:
			SetValue((ulong)((CharValue)source).GetValue());
			break;
		case 17:
			// Converting a decimal to ulong is checked, so a negative or too-large decimal throws
			// OverflowException.
			SetValue((ulong)((DecimalValue)source).GetValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}

/// <summary>
/// Tab header whose title is read-only through the interface and set only through SetTitle.
/// </summary>
internal sealed class ToolWindowTabHeader : JalvaDor.Contracts.Shell.ToolWindows.IToolWindowTabHeader
{
	private object image;

	private string title;

	public ToolWindowTabHeader()
	{
	}

	public object Image
	{
		get
		{
			return image;
		}
		set
		{
			image = value;
		}
	}

	public string Title
	{
		get
		{
			return title;
		}
	}

	public void SetTitle(string value)
	{
		title = value;
	}
}

/// <summary>
/// Plain holder for a chunk's length, payload, stream offset and flags, with no checks between
/// them.
/// </summary>
internal sealed class StreamChunk : ChunkBase
{
	private int length;

	private byte[] payload;

	private long offset;

	private int flags;

	public StreamChunk()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetLength()
	{
		return length;
	}

	public void SetLength(int value)
	{
		length = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public byte[] GetPayload()
	{
		return payload;
	}

	public void SetPayload(byte[] value)
	{
		payload = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public long GetOffset()
	{
		return offset;
	}

	public void SetOffset(long value)
	{
		offset = value;
	}

	public int GetFlags()
	{
		return flags;
	}

	public void SetFlags(int value)
	{
		flags = value;
	}
}

/// <summary>
/// Runs directory creation: an optional naming dialog, then a bulk operation with a pending window.
/// The result is reported once through the parameters' completion delegate.
/// </summary>
internal sealed class CreateDirectoryOperation
{
	/// <summary>
	/// Filled by composition through the Import attributes; Run needs both services composed first.
	/// </summary>
	[System.ComponentModel.Composition.Import]
	private JalvaDor.Contracts.Files.BulkOperations.UI.IFileBulkOperationsUIService bulkOperationsUIService;

	[System.ComponentModel.Composition.Import]
	private JalvaDor.Contracts.Files.BulkOperations.IFileBulkOperationsService bulkOperationsService;

	private JalvaDor.Windows.Contracts.UI.Files.FileOperations.CreateDirectoryUIParameters parameters;

	private System.Windows.Window mainWindow;

	public CreateDirectoryOperation()
	{
	}

	public JalvaDor.Windows.Contracts.UI.Files.FileOperations.CreateDirectoryUIParameters GetParameters()
	{
		return parameters;
	}

	public void SetParameters(JalvaDor.Windows.Contracts.UI.Files.FileOperations.CreateDirectoryUIParameters value)
	{
		parameters = value;
	}

	private void ReportSuccess(string newDirectoryId)
	{
		GetParameters().CompletionDelegate?.Invoke(new JalvaDor.Windows.Contracts.UI.Files.FileOperations.CreateDirectoryCompletionArguments
		{
			Succeeded = true,
			NewDirectoryID = newDirectoryId
		});
	}

	private void ReportFailure()
	{
		GetParameters().CompletionDelegate?.Invoke(new JalvaDor.Windows.Contracts.UI.Files.FileOperations.CreateDirectoryCompletionArguments
		{
			Succeeded = false
		});
	}

	private void ReportCancelled()
	{
		GetParameters().CompletionDelegate?.Invoke(new JalvaDor.Windows.Contracts.UI.Files.FileOperations.CreateDirectoryCompletionArguments
		{
			Succeeded = false,
			IsCancelled = true
		});
	}

	/// <summary>
	/// SetParameters must be called first. The suggested name is passed to the services as an
	/// annotation rather than as a field of the creation parameters.
	/// </summary>
	public void Run()
	{
		Window window;
		JalvaDor.Contracts.Files.BulkOperations.CreateDirectory.DirectoryCreationParameters creationParameters = new JalvaDor.Contracts.Files.BulkOperations.CreateDirectory.DirectoryCreationParameters
		{
			ParentFileNodeID = GetParameters().ParentDirectoryID,
			Project = GetParameters().Project,
			ServiceName = GetParameters().ServiceName
		};
		creationParameters.Annotations[ResourceStrings.GetString(1711086295)] = GetParameters().SuggestedName;
		mainWindow = System.Windows.Application.Current.MainWindow;
		// With the dialog, a false result reports cancellation and stops before any controller is
		// made. Without the dialog, the caller's preset directory id is used directly.
		if (!GetParameters().StartWithoutDialog)
		{
			window = (Window)(object)bulkOperationsUIService.GetDirectoryCreationUI(creationParameters);
			window.Owner = GetParameters().Owner;
			if (GetParameters().Owner == null)
			{
				window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			}
			if (!window.ShowDialog().Value)
			{
				ReportCancelled();
				return;
			}
		}
		else
		{
			creationParameters.DirectoryFileNodeID = GetParameters().NewDirectoryID;
		}
		JalvaDor.Contracts.Files.BulkOperations.IFileBulkOperationController controller;
		JalvaDor.Contracts.Files.BulkOperations.CreateDirectory.IDirectoryCreationFileListBuilder builder = bulkOperationsService.GetDirectoryCreationFileListBuilder(creationParameters);
		// The list builder must also implement the preparation agent interface, or this cast
		// throws InvalidCastException.
		controller = bulkOperationsService.GetBulkOperationController((JalvaDor.Contracts.Files.BulkOperations.IFileBulkOperationPreparationAgent)builder);
		window = (Window)(object)bulkOperationsUIService.GetDirectoryCreationPendingUI(controller);
		window.Owner = GetParameters().Owner;
		if (GetParameters().Owner == null)
		{
			window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
		}
		// The Stopped handler is attached before Start, so a stop raised while the operation
		// starts is not missed.
		controller.Stopped += new System.EventHandler<JalvaDor.Contracts.Files.BulkOperations.FileBulkOperationControllerStopEventArgs>(OnControllerStopped);
		DialogDisplay.Show(window, true);
		controller.Start();
	}

	private void OnControllerStopped(object sender, JalvaDor.Contracts.Files.BulkOperations.FileBulkOperationControllerStopEventArgs e)
	{
		JalvaDor.Contracts.Files.BulkOperations.IFileBulkOperationController controller = (JalvaDor.Contracts.Files.BulkOperations.IFileBulkOperationController)sender;
		// The handler is detached first, so each controller reports at most once. Removing a new
		// delegate works because delegates compare equal by target and method.
		controller.Stopped -= new System.EventHandler<JalvaDor.Contracts.Files.BulkOperations.FileBulkOperationControllerStopEventArgs>(OnControllerStopped);
		switch (e.Reason)
		{
		// Stop reasons other than Completed, Canceled and Error report nothing to the completion
		// delegate.
		default:
			return;
		case JalvaDor.Contracts.Files.BulkOperations.FileBulkOperationControllerStopReason.Completed:
			// The new directory's id is taken from the first operation item's source location, so
			// the prepared list must contain at least one item.
			ReportSuccess(controller.GetOperationAgent().Parameters.OperationItems[0].SourceLocation.FileSystemNodeID);
			return;
		case JalvaDor.Contracts.Files.BulkOperations.FileBulkOperationControllerStopReason.Canceled:
			ReportCancelled();
			return;
		case JalvaDor.Contracts.Files.BulkOperations.FileBulkOperationControllerStopReason.Error:
			ReportFailure();
			return;
		}
	}
}
