/*
 * Carries an event-args object of any type inside an EventArgs. The wrapped value is fixed at
 * construction and can only be read afterwards.
 */
using System;

namespace JalvaDor.UI.Windows.Utilities.Events {
    public class WrappingEventArgs<TOriginalEventArgs> : EventArgs {
        private TOriginalEventArgs _originalEventArgs;

        public WrappingEventArgs(TOriginalEventArgs originalEventArgs) {
            OriginalEventArgs = originalEventArgs;
        }

        public TOriginalEventArgs OriginalEventArgs {
            get { return _originalEventArgs; }
            private set { _originalEventArgs = value; }
        }
    }
}
