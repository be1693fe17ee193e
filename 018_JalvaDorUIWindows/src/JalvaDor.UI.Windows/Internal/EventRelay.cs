/*
 * Keeps three separate handler lists, for started, stopped and progress notifications, and passes
 * each raised event to whoever subscribed. Subscribers join and leave through the Add and Remove
 * methods, which swap the delegate field with a compare-and-exchange loop instead of a lock.
 * Producers call the Raise methods, which invoke the current list with the relay as sender.
 * AddProgress and RemoveProgress taking IdentifiedEventArgs handlers act on _started, while their
 * ProgressEventArgs overloads act on _progress.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;

namespace App.Shell
{
	[Export]
	internal sealed class EventRelay
	{
		#region Constructors

		public EventRelay()
		{
		}

		#endregion

		#region Subscriptions

		/// <summary>
		/// Each field is null while nobody is subscribed. It is replaced rather than mutated,
		/// because Delegate.Combine and Delegate.Remove return new delegate instances.
		/// </summary>
		private EventHandler<IdentifiedEventArgs> _started;

		private EventHandler<IdentifiedEventArgs> _stopped;

		private EventHandler<ProgressEventArgs> _progress;

		#region Started

		/// <summary>
		/// Lock-free subscribe: builds the combined list from a snapshot of _started and publishes
		/// it only if the field still holds that snapshot. If another thread swapped the field in
		/// between, CompareExchange returns the newer value and the loop retries, so no concurrent
		/// subscription is lost.
		/// </summary>
		public void AddProgress(EventHandler<IdentifiedEventArgs> handler)
		{
			for (; ; )
			{
				EventHandler<IdentifiedEventArgs> initialHandler = _started;
				EventHandler<IdentifiedEventArgs> newHandler = (EventHandler<IdentifiedEventArgs>)Delegate.Combine(initialHandler, handler);
				EventHandler<IdentifiedEventArgs> handlerBeforeCAS = Interlocked.CompareExchange(ref _started, newHandler, initialHandler);
				if (handlerBeforeCAS == initialHandler)
					break;
			}
		}

		/// <summary>
		/// Same retry loop as the add. Delegate.Remove returns the list unchanged when the handler
		/// isn't subscribed, and null when the last one goes, which makes RaiseStarted skip the
		/// call.
		/// </summary>
		public void RemoveProgress(EventHandler<IdentifiedEventArgs> handler)
		{
			for (; ; )
			{
				EventHandler<IdentifiedEventArgs> initialHandler = _started;
				EventHandler<IdentifiedEventArgs> newHandler = (EventHandler<IdentifiedEventArgs>)Delegate.Remove(initialHandler, handler);
				EventHandler<IdentifiedEventArgs> handlerBeforeCAS = Interlocked.CompareExchange(ref _started, newHandler, initialHandler);
				if (handlerBeforeCAS == initialHandler)
					break;
			}
		}

		#endregion

		#region Stopped

		/// <summary>
		/// Retry loop identical to the started subscription, working on _stopped.
		/// </summary>
		public void AddStopped(EventHandler<IdentifiedEventArgs> handler)
		{
			for (; ; )
			{
				EventHandler<IdentifiedEventArgs> initialHandler = _stopped;
				EventHandler<IdentifiedEventArgs> newHandler = (EventHandler<IdentifiedEventArgs>)Delegate.Combine(initialHandler, handler);
				EventHandler<IdentifiedEventArgs> handlerBeforeCAS = Interlocked.CompareExchange(ref _stopped, newHandler, initialHandler);
				if (handlerBeforeCAS == initialHandler)
					break;
			}
		}

		public void RemoveStopped(EventHandler<IdentifiedEventArgs> handler)
		{
			for (; ; )
			{
				EventHandler<IdentifiedEventArgs> initialHandler = _stopped;
				EventHandler<IdentifiedEventArgs> newHandler = (EventHandler<IdentifiedEventArgs>)Delegate.Remove(initialHandler, handler);
				EventHandler<IdentifiedEventArgs> handlerBeforeCAS = Interlocked.CompareExchange(ref _stopped, newHandler, initialHandler);
				if (handlerBeforeCAS == initialHandler)
					break;
			}
		}

		#endregion

		#region Progress

		/// <summary>
		/// The overload is picked by the handler's argument type; this one subscribes to _progress.
		/// </summary>
		public void AddProgress(EventHandler<ProgressEventArgs> handler)
		{
			for (; ; )
			{
				EventHandler<ProgressEventArgs> initialHandler = _progress;
				EventHandler<ProgressEventArgs> newHandler = (EventHandler<ProgressEventArgs>)Delegate.Combine(initialHandler, handler);
				EventHandler<ProgressEventArgs> handlerBeforeCAS = Interlocked.CompareExchange(ref _progress, newHandler, initialHandler);
				if (handlerBeforeCAS == initialHandler)
					break;
			}
		}

		public void RemoveProgress(EventHandler<ProgressEventArgs> handler)
		{
			for (; ; )
			{
				EventHandler<ProgressEventArgs> initialHandler = _progress;
				EventHandler<ProgressEventArgs> newHandler = (EventHandler<ProgressEventArgs>)Delegate.Remove(initialHandler, handler);
				EventHandler<ProgressEventArgs> handlerBeforeCAS = Interlocked.CompareExchange(ref _progress, newHandler, initialHandler);
				if (handlerBeforeCAS == initialHandler)
					break;
			}
		}

		#endregion

		#region Invokers

		/// <summary>
		/// Copies the field to a local first, so a concurrent removal that sets it to null can't
		/// land between the null check and the call. Handlers run synchronously on the raising
		/// thread, in subscription order.
		/// </summary>
		public void RaiseStarted(IdentifiedEventArgs args)
		{
			EventHandler<IdentifiedEventArgs> handler = _started;

			if (handler != null)
				handler(this, args);
		}

		public void RaiseStopped(IdentifiedEventArgs args)
		{
			EventHandler<IdentifiedEventArgs> handler = _stopped;

			if (handler != null)
				handler(this, args);
		}

		public void RaiseProgress(ProgressEventArgs args)
		{
			EventHandler<ProgressEventArgs> handler = _progress;

			if (handler != null)
				handler(this, args);
		}

		#endregion

		#endregion
	}
}
