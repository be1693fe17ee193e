using System;
using System.Threading;

namespace JalvaDor.UI.Windows.Tables {
   /// <summary>
   /// Provides a mechanism for executing an <see cref="Action"/> delegate after a certain
   /// amount of time, which can be scheduled again through <see cref="Defer"/>.
   /// </summary>
   public class DeferredAction : IDisposable {
      /// <summary>
      /// Holds the timer
      /// </summary>
      private Timer _Timer;

      /// <summary>
      /// Creates a new <see cref="DeferredAction"/> instance.
      /// </summary>
      /// <param name="action">The action that will be executed by this instance.</param>
      private DeferredAction( Action action ) {
         // The action runs on the thread that created it (the UI thread of the view that filters).
         SynchronizationContext context = SynchronizationContext.Current;
         this._Timer = new Timer( state => { if ( context == null ) action(); else context.Post( _ => action(), null ); } );
      }

      /// <summary>
      /// Returns the <see cref="DeferredAction"/> instance.
      /// </summary>
      /// <param name="action">The action that will be executed by this instance.</param>
      /// <returns>the new <see cref="DeferredAction"/> instance.</returns>
      public static DeferredAction Create( Action action ) {
         if ( action == null )
            throw new ArgumentNullException( nameof( action ) );

         return new DeferredAction( action );
      }

      /// <summary>
      /// Programmatically defers execution of the action that was passed to <see cref="Create"/>.
      /// </summary>
      public void Defer( TimeSpan delay ) {
         this._Timer.Change( delay, TimeSpan.FromMilliseconds( -1.0 ) );
      }

      /// <summary>
      /// Disposes the object and releases any resources held.
      /// </summary>
      public void Dispose() {
         if ( this._Timer != null ) {
            this._Timer.Dispose();
            this._Timer = null;
         }
      }
   }
}
