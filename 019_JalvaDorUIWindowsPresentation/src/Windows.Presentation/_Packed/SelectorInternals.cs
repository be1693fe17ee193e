/*
 * Wraps a Selector and reaches non-public WPF selection members through reflection. A lazy,
 * lock-guarded lookup finds a non-public Selector property, a type in the framework assembly, a
 * property on that type and two parameterless methods. It stores them in shared static fields and
 * records whether all of them were found. IsSupported triggers that lookup, while the public
 * instance methods invoke whatever xb, xd, xf and xh return.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

internal sealed partial class SelectorInternals
{
	/// <summary>
	/// Volatile so the unlocked first check sees an initialization completed on another thread.
	/// </summary>
	private static volatile bool initialized;

	private static bool supported;

	private static MethodInfo selectorPropertyGetter;

	private static MethodInfo storagePropertyGetter;

	private static MethodInfo storageFirstMethod;

	private static MethodInfo storageSecondMethod;

	private readonly Selector selector;

	private SelectedItemsGetter selectedItemsGetter;

	private HasSelectionGetter hasSelectionGetter;

	private ClearSelectionAction clearSelectionAction;

	private RefreshSelectionAction refreshSelectionAction;

	private static readonly object syncRoot = new object();

	public SelectorInternals(Selector selector)
	{
		if (selector == null)
		{
			throw new ArgumentNullException(StringLookup.GetString(1975050989));
		}
		this.selector = selector;
	}

	private static void EnsureInitialized()
	{
		if (initialized)
		{
			return;
		}
		// Double-checked: a thread that waited on the lock returns once the first thread has
		// finished.
		lock (syncRoot)
		{
			if (initialized)
			{
				return;
			}
			// Each lookup below returns on null, leaving supported false and initialized unset, so
			// a later call repeats the lookups.
			supported = false;
			try
			{
				PropertyInfo selectorProperty = typeof(Selector).GetProperty(StringLookup.GetString(1975050982), BindingFlags.Instance | BindingFlags.NonPublic);
				if (selectorProperty == null)
				{
					return;
				}
				selectorPropertyGetter = selectorProperty.GetGetMethod(nonPublic: true);
				if (selectorPropertyGetter == null)
				{
					return;
				}
				Type type2 = typeof(FrameworkElement).Assembly.GetType(StringLookup.GetString(1975050958));
				if (type2 == null)
				{
					return;
				}
				PropertyInfo property = type2.GetProperty(StringLookup.GetString(1975050901), BindingFlags.Instance | BindingFlags.NonPublic);
				if (property == null)
				{
					return;
				}
				storagePropertyGetter = property.GetGetMethod(nonPublic: true);
				if (storagePropertyGetter == null)
				{
					return;
				}
				// Only a parameterless overload can match, because an empty parameter type array
				// is passed.
				storageFirstMethod = type2.GetMethod(StringLookup.GetString(1975050875), BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[0], null);
				if (storageFirstMethod == null)
				{
					return;
				}
				storageSecondMethod = type2.GetMethod(StringLookup.GetString(1975050840), BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[0], null);
				if (storageSecondMethod == null)
				{
					return;
				}
			}
			catch
			{
				// An exception during reflection marks initialization as done with supported
				// false, so the lookup is not retried.
				initialized = true;
				return;
			}
			initialized = true;
			// Reached only when every member was found.
			supported = true;
		}
	}

	public static bool IsSupported()
	{
		EnsureInitialized();
		return supported;
	}

	private static void EnsureSupported()
	{
		// Throws NotSupportedException when any reflected member could not be found.
		if (!IsSupported())
		{
			throw new NotSupportedException(StringLookup.GetString(1975050815));
		}
	}

	private static T CreateDelegate<T>(object target, MethodInfo method) where T : class
	{
		return Delegate.CreateDelegate(typeof(T), target, method) as T;
	}

	public IList GetSelectedItems()
	{
		return xb().Invoke();
	}

	public bool HasSelection()
	{
		return xd().Invoke();
	}

	public void ClearSelection()
	{
		xf().Invoke();
	}

	public void RefreshSelection()
	{
		xh().Invoke();
	}

	/// <summary>
	/// Delegate signatures for the instance methods: two return nothing, one returns the selected
	/// items list and one returns a flag.
	/// </summary>
	private delegate void ClearSelectionAction();

	private delegate void RefreshSelectionAction();

	private delegate IList SelectedItemsGetter();

	private delegate bool HasSelectionGetter();
}
