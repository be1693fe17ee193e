using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using static System.Windows.DependencyProperty;

namespace JalvaDor.UI.Windows.Presentation.Input
{
    /// <summary>
    /// Provides attached properties used to mark and get a focus lock to ensure that focus is preserved
    /// in a specific scope while a focus lock is active.
    /// <para>Most UI automation tools automatically change the current focus (for example, by clicking a button)
    /// which can not be prevented from software code.
    /// This class defines an attached property which allows to mark a scope in which the current focus is preserved while a focus lock is active.
    /// The current focus will be attempted to be restored if it changes unexpected.</para>
    /// </summary>
    public static class FocusRetainer
    {
        /// <summary>
        /// Identifies the <see cref="IsFocusLockScopeProperty" /> dependency property.
        /// </summary>
        public static DependencyProperty IsFocusLockScopeProperty = RegisterAttached
        (
            nameof(IsFocusLockScopeProperty).Replace("Property", ""),
            typeof(bool),
            typeof(FocusRetainer),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// Gets a value indicating whether the <see cref="IsFocusLockScopeProperty"/> dependency property is set for the specified element - that is the element is excluded from the scope of the surrounding element (if any).
        /// </summary>
        /// <param name="element">The element for which the value should be returned.</param>
        /// <returns>true, if the <see cref="IsFocusLockScopeProperty"/> dependency property is set; false otherwise.</returns>
        public static bool GetIsFocusLockScope(DependencyObject element)
        {
            return (bool)element.GetValue(IsFocusLockScopeProperty);
        }

        /// <summary>
        /// Setters the <see cref="IsFocusLockScopeProperty"/> dependency property for the specified element - that is the element is included in the scope of the focus lock.
        /// </summary>
        /// <param name="element">The element for which the <see cref="IsFocusLockScopeProperty"/> dependency property value should be set.</param>
        /// <param name="value">true if the element should be included in a focus lock scope, false otherwise.</param>
        public static void SetIsFocusLockScope(DependencyObject element, bool value)
        {
            element.SetValue(IsFocusLockScopeProperty, value);
        }

        private static DependencyPropertyKey IsFocusLockedPropertyKey = RegisterAttachedReadOnly
        (
            nameof(IsFocusLockedProperty).Replace("Property", ""),
            typeof(bool),
            typeof(FocusRetainer),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// Identifies the read-only <see cref="IsFocusLockedProperty" /> dependency property.
        /// </summary>
        public static DependencyProperty IsFocusLockedProperty
        {
            get
            {
                return IsFocusLockedPropertyKey.DependencyProperty;
            }
        }

        /// <summary>
        /// Identifies the <see cref="IsFocusLockedChangedEvent"/> routed event.
        /// </summary>
        public static RoutedEvent IsFocusLockedChangedEvent = EventManager.RegisterRoutedEvent
        (
            nameof(IsFocusLockedChangedEvent).Replace("Event", ""),
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(FocusRetainer)
        );

        /// <summary>
        /// Gets a value indicating whether the <see cref="IsFocusLockedProperty"/> dependency property is set for the specified element - that is the element is included in a focus lock scope.
        /// </summary>
        /// <param name="element">The element for which the value should be returned.</param>
        /// <returns>true, if the <see cref="IsFocusLockedProperty"/> dependency property is set; false otherwise.</returns>
        public static bool GetIsFocusLocked(DependencyObject element)
        {
            return (bool)element.GetValue(IsFocusLockedProperty);
        }

        private static void SetIsFocusLocked(DependencyObject d, bool e)
        {
            d.SetValue(IsFocusLockedPropertyKey, e);
        }

        private static DependencyPropertyKey IsFocusLockedWithinPropertyKey = RegisterAttachedReadOnly
        (
            nameof(IsFocusLockedWithinProperty).Replace("Property", ""),
            typeof(bool),
            typeof(FocusRetainer),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// Identifies the read-only <see cref="IsFocusLockedWithinProperty" /> dependency property.
        /// </summary>
        public static DependencyProperty IsFocusLockedWithinProperty
        {
            get
            {
                return IsFocusLockedWithinPropertyKey.DependencyProperty;
            }
        }

        /// <summary>
        /// Identifies the <see cref="IsFocusLockedWithinChangedEvent"/> routed event.
        /// </summary>
        public static RoutedEvent IsFocusLockedWithinChangedEvent = EventManager.RegisterRoutedEvent
        (
            nameof(IsFocusLockedWithinChangedEvent).Replace("Event", ""),
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(FocusRetainer)
        );

        /// <summary>
        /// Gets a value indicating whether one element or any element within an element is included in a focus lock scope - that is the <see cref="IsFocusLockedProperty"/> dependency properties or any of it's ancestors is set.
        /// </summary>
        /// <param name="element">The element for which the value should be returned.</param>
        /// <returns>true, if the <see cref="IsFocusLockedProperty"/> dependency property or any of it's ancestors is set; false otherwise.</returns>
        public static bool GetIsFocusLockedWithin(DependencyObject element)
        {
            return (bool)element.GetValue(IsFocusLockedWithinProperty);
        }

        private static void SetIsFocusLockedWithin(DependencyObject d, bool e)
        {
            d.SetValue(IsFocusLockedWithinPropertyKey, e);
        }

        /// <summary>
        /// Invokes an event if the element implements <see cref="IInputElement"/>.
        /// </summary>
        /// <param name="d">The dependency object which should invoke the event.</param>
        /// <param name="e">The event arguments with information about the event.</param>
        private static void InvokeEvent(DependencyObject d, RoutedEventArgs e)
        {
            if (!(d is IInputElement uiElement))
            {
                return;
            }

            uiElement.RaiseEvent(e);
        }

        private sealed class FocusLockCounter
        {
            public int LockCount;
        }

        private static ConditionalWeakTable<DependencyObject, FocusLockCounter> IsFocusLockCountInfos = new ConditionalWeakTable<DependencyObject, FocusLockCounter>();
        private static ConditionalWeakTable<DependencyObject, FocusLockCounter> IsFocusLockedWithinCountInfos = new ConditionalWeakTable<DependencyObject, FocusLockCounter>();

        private sealed class FocusLockScope : IDisposable
        {
            private WeakReference<DependencyObject> ElementWeakRef;

            /// <summary>
            ///     Instantiates a new <see cref="FocusLockScope"/> instance.
            /// </summary>
            /// <param name="d"></param>
            public FocusLockScope(DependencyObject d)
            {
                if (d != null)
                {
                    ElementWeakRef = new WeakReference<DependencyObject>(d);
                    FocusRetainer.IncreaseIsFocusLock(d);
                }
            }

            public void Dispose()
            {
                if (ElementWeakRef != null)
                {
                    if (ElementWeakRef.TryGetTarget(out DependencyObject dependencyObject))
                    {
                        FocusRetainer.DecreaseIsFocusLock(dependencyObject);
                    }

                    ElementWeakRef = null;
                }
            }
        }

        /// <summary>
        /// Retains the current focus while an instance of the returned disposable object exists.
        /// <para>Use with <code>using</code> ensures that disposable object gets disposed and still isn't referenced by other locations.</para>
        /// <para>The passed element is taken as a starting point for a search for an ancestor which is marked with the <see cref="IsFocusLockScopeProperty"/> dependency property.</para>
        /// </summary>
        /// <param name="element">The element on which the search of an element marked with the <see cref="IsFocusLockScopeProperty"/> dependency property is started.</param>
        /// <returns>The disposable instance ensuring that the current focus is retained. The instance should be subsequently disposed to release the focus retainer.</returns>
        public static IDisposable RetainFocus(DependencyObject element)
        {
            while (element != null && GetIsFocusLockScope(element) == false)
            {
                element = VisualTreeHelper.GetParent(element);
            }

            return new FocusLockScope(element);
        }

        /// <summary>
        /// Increases the lock count on the given element.
        /// </summary>
        /// <param name="d"></param>
        /// <remarks>
        /// Focus locks increase the lock count to ensure that they work correctly with nesting which might occur
        /// if multiple different elements want to lock the focus.
        /// An example of such a situation is that a user implements an own retain focus mechanism which also uses the
        /// accompanying retain focus mechanisms of this library.
        /// Therefore it is not possible to simply set a flag on the target element as a concurrently running focus lock
        /// operation might reset this flag, therefore on any method call to remove the lock, the locked state would be removed.
        /// </remarks>
        private static void IncreaseIsFocusLock(DependencyObject d)
        {
            FocusLockCounter countInfo;
            lock (IsFocusLockCountInfos)
            {
                if (!IsFocusLockCountInfos.TryGetValue(d, out countInfo))
                {
                    countInfo = new FocusLockCounter();
                    IsFocusLockCountInfos.Add(d, countInfo);
                }
            }

            lock (countInfo)
            {
                countInfo.LockCount += 1;

                if (countInfo.LockCount == 1)
                {
                    SetIsFocusLocked(d, true);
                    InvokeEvent(d, new RoutedEventArgs(IsFocusLockedChangedEvent));
                    TrackIsFocusLockedWithin(d, true);
                }
            }
        }

        private static void DecreaseIsFocusLock(DependencyObject d)
        {
            FocusLockCounter countInfo;
            lock (IsFocusLockCountInfos)
            {
                if (!IsFocusLockCountInfos.TryGetValue(d, out countInfo))
                {
                    return;
                }
            }

            lock (countInfo)
            {
                countInfo.LockCount -= 1;

                if (countInfo.LockCount == 0)
                {
                    SetIsFocusLocked(d, false);
                    InvokeEvent(d, new RoutedEventArgs(IsFocusLockedChangedEvent));
                    TrackIsFocusLockedWithin(d, false);
                }
            }
        }

        /// <summary>
        /// Tracks a dependency object to count the child elements with a lock state on the element - that is the
        /// <see cref="IsFocusLockedWithinProperty"/> dependency property of the element.
        /// </summary>
        /// <param name="d">The dependency object in which the main focus lock scope element should be searched for.</param>
        /// <param name="track">Whether to track or untrack the child element.</param>
        private static void TrackIsFocusLockedWithin(DependencyObject d, bool track)
        {
            while (d != null)
            {
                if (GetIsFocusLockScope(d))
                {
                    FocusLockCounter countInfo;
                    lock (IsFocusLockedWithinCountInfos)
                    {
                        IsFocusLockedWithinCountInfos.TryGetValue(d, out countInfo);
                        if (countInfo == null)
                        {
                            if (track)
                            {
                                countInfo = new FocusLockCounter();
                                IsFocusLockedWithinCountInfos.Add(d, countInfo);
                            }
                            else
                            {
                                d = VisualTreeHelper.GetParent(d);
                                if (d == null)
                                {
                                    break;
                                }

                                continue;
                            }
                        }
                    }

                    lock (countInfo)
                    {
                        countInfo.LockCount += track ? 1 : -1;

                        if (track)
                        {
                            if (countInfo.LockCount == 1)
                            {
                                SetIsFocusLockedWithin(d, true);
                                InvokeEvent(d, new RoutedEventArgs(IsFocusLockedWithinChangedEvent));
                            }
                        }
                        else
                        {
                            if (countInfo.LockCount == 0)
                            {
                                SetIsFocusLockedWithin(d, false);
                                InvokeEvent(d, new RoutedEventArgs(IsFocusLockedWithinChangedEvent));
                            }
                        }
                    }
                }

                d = VisualTreeHelper.GetParent(d);
            }
        }
    }
}
