/*
 * Routes events of TEventSource, found by name through reflection, through WPF's weak event
 * machinery so that listeners are held weakly. Each closed generic type keeps one manager per
 * event name per thread, and AddHandler and RemoveHandler get or create it through CurrentManager.
 * When the base class starts listening to a source, the manager attaches one delegate bound to
 * OnHandlerInvoked, which wraps each TEventArgs in WrappingEventArgs before DeliverEvent passes it
 * on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Reflection;

namespace JalvaDor.UI.Windows.Utilities.Events {
    public class WeakEventManagerEx<TEventSource, TEventArgs> : WeakEventManager {
        private static MethodInfo _handlerMethodInfo;

        /// <summary>
        /// A field initializer would run on only one thread, so CurrentManager creates each
        /// thread's dictionary lazily.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, WeakEventManagerEx<TEventSource, TEventArgs>> _managers;

        private Delegate _handlerDelegate;

        private string _eventName;

        private EventInfo _eventInfo;
        
        static WeakEventManagerEx() {
            _handlerMethodInfo = 
                typeof(WeakEventManagerEx<TEventSource, TEventArgs>).GetMethod(
                    "OnHandlerInvoked", 
                    BindingFlags.Instance | BindingFlags.NonPublic, 
                    null, 
                    new Type[] { typeof(Object), typeof(TEventArgs) }, 
                    null);
        }

        private WeakEventManagerEx(string eventName) {
            _eventName = eventName;
            // GetEvent without binding flags finds only public events. An unknown name throws here
            // and is not cached, so every later call with that name throws again.
            _eventInfo = typeof(TEventSource).GetEvent(_eventName);
            if (_eventInfo == null)
                throw new ArgumentException(
                    String.Format(StringTable.GetString(-1561580650), typeof(TEventSource).FullName, eventName));
            
            // Throws if the event's handler type cannot bind to the (Object, TEventArgs)
            // signature.
            _handlerDelegate = Delegate.CreateDelegate(_eventInfo.EventHandlerType, this, _handlerMethodInfo);
        }

        private void OnHandlerInvoked(Object sender, TEventArgs e) {
            DeliverEvent(sender, new WrappingEventArgs<TEventArgs>(e));
        }

        public static void AddHandler(TEventSource source, string eventName, EventHandler<WrappingEventArgs<TEventArgs>> handler) {
            if (handler == null)
                throw new ArgumentNullException(StringTable.GetString(-1561580612));

            CurrentManager(eventName).ProtectedAddHandler(source, handler); 
        }

        public static void RemoveHandler(TEventSource source, string eventName, EventHandler<WrappingEventArgs<TEventArgs>> handler) {
            if (handler == null)
                throw new ArgumentNullException(StringTable.GetString(-1561580733));

            CurrentManager(eventName).ProtectedRemoveHandler(source, handler);
        }

        protected override ListenerList NewListenerList() {
            return new ListenerList<WrappingEventArgs<TEventArgs>>();
        }

        /// <summary>
        /// The base class calls this when a source gets its first listener.
        /// </summary>
        protected override void StartListening(object source) {
            _eventInfo.AddEventHandler(source, _handlerDelegate);
        }

        protected override void StopListening(object source) {
            _eventInfo.RemoveEventHandler(source, _handlerDelegate);
        }

        private static WeakEventManagerEx<TEventSource, TEventArgs> CurrentManager(string eventName) {
            if (_managers == null)
                _managers = new Dictionary<string, WeakEventManagerEx<TEventSource, TEventArgs>>();

            WeakEventManagerEx<TEventSource, TEventArgs> manager;

            if (!_managers.TryGetValue(eventName, out manager)) {
                manager = new WeakEventManagerEx<TEventSource, TEventArgs>(eventName);
                _managers[eventName] = manager;
            }

            return manager;
        }
    }
}
