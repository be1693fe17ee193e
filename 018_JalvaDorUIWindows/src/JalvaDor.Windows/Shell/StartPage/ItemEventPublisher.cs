using System;
using System.ComponentModel.Composition;

namespace App.Shell {
   /// <summary>
   /// Publishes item change and notice events to interested parties.
   /// </summary>
   [Export]
   internal sealed class ItemEventPublisher {
      /// <summary>
      /// Occurs when the primary item change is raised.
      /// </summary>
      private event EventHandler<ItemChangedEventArgs> PrimaryChanged;

      /// <summary>
      /// Occurs when the secondary item change is raised.
      /// </summary>
      private event EventHandler<ItemChangedEventArgs> SecondaryChanged;

      /// <summary>
      /// Occurs when the primary notice is raised.
      /// </summary>
      private event EventHandler<NoticeEventArgs> PrimaryNotice;

      /// <summary>
      /// Occurs when the secondary notice is raised.
      /// </summary>
      private event EventHandler<NoticeEventArgs> SecondaryNotice;

      /// <summary>
      /// Occurs when the tertiary notice is raised.
      /// </summary>
      private event EventHandler<NoticeEventArgs> TertiaryNotice;

      /// <summary>
      /// Subscribes to the primary item change.
      /// </summary>
      public void AddPrimaryHandler( EventHandler<ItemChangedEventArgs> handler ) {
         this.PrimaryChanged += handler;
      }

      /// <summary>
      /// Unsubscribes from the primary item change.
      /// </summary>
      public void RemovePrimaryHandler( EventHandler<ItemChangedEventArgs> handler ) {
         this.PrimaryChanged -= handler;
      }

      /// <summary>
      /// Subscribes to the secondary item change.
      /// </summary>
      public void AddSecondaryHandler( EventHandler<ItemChangedEventArgs> handler ) {
         this.SecondaryChanged += handler;
      }

      /// <summary>
      /// Unsubscribes from the secondary item change.
      /// </summary>
      public void RemoveSecondaryHandler( EventHandler<ItemChangedEventArgs> handler ) {
         this.SecondaryChanged -= handler;
      }

      /// <summary>
      /// Subscribes to the primary notice.
      /// </summary>
      public void AddPrimaryHandler( EventHandler<NoticeEventArgs> handler ) {
         this.PrimaryNotice += handler;
      }

      /// <summary>
      /// Unsubscribes from the primary notice.
      /// </summary>
      public void RemovePrimaryHandler( EventHandler<NoticeEventArgs> handler ) {
         this.PrimaryNotice -= handler;
      }

      /// <summary>
      /// Subscribes to the secondary notice.
      /// </summary>
      public void AddSecondaryHandler( EventHandler<NoticeEventArgs> handler ) {
         this.SecondaryNotice += handler;
      }

      /// <summary>
      /// Unsubscribes from the secondary notice.
      /// </summary>
      public void RemoveSecondaryHandler( EventHandler<NoticeEventArgs> handler ) {
         this.SecondaryNotice -= handler;
      }

      /// <summary>
      /// Subscribes to the tertiary notice.
      /// </summary>
      public void AddTertiaryNoticeHandler( EventHandler<NoticeEventArgs> handler ) {
         this.TertiaryNotice += handler;
      }

      /// <summary>
      /// Unsubscribes from the tertiary notice.
      /// </summary>
      public void RemoveTertiaryNoticeHandler( EventHandler<NoticeEventArgs> handler ) {
         this.TertiaryNotice -= handler;
      }

      /// <summary>
      /// Raises the primary item change.
      /// </summary>
      public void RaisePrimary( ItemChangedEventArgs e ) {
         this.PrimaryChanged?.Invoke( this, e );
      }

      /// <summary>
      /// Raises the secondary item change.
      /// </summary>
      public void RaiseSecondary( ItemChangedEventArgs e ) {
         this.SecondaryChanged?.Invoke( this, e );
      }

      /// <summary>
      /// Raises the primary notice.
      /// </summary>
      public void RaisePrimaryNotice( NoticeEventArgs e ) {
         this.PrimaryNotice?.Invoke( this, e );
      }

      /// <summary>
      /// Raises the secondary notice.
      /// </summary>
      public void RaiseSecondaryNotice( NoticeEventArgs e ) {
         this.SecondaryNotice?.Invoke( this, e );
      }

      /// <summary>
      /// Raises the tertiary notice.
      /// </summary>
      public void RaiseTertiaryNotice( NoticeEventArgs e ) {
         this.TertiaryNotice?.Invoke( this, e );
      }
   }
}
