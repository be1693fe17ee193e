/*
 * Exports the file-system monitoring service via MEF and fires its events one subscriber at a
 * time, so one failing handler cannot stop the others.
 */
using System;
using System.Diagnostics;
using System.Windows;

using JalvaDor.Contracts.FileSystem.Monitoring;
using System.ComponentModel.Composition;

#pragma warning disable 67

[Export( typeof( IFileSystemMonitoringService ) )]
internal sealed class FileSystemMonitoringService : IFileSystemMonitoringService
{
	private void FireEvent<T>( EventHandler<T> handler, object sender, T args ) where T : EventArgs
	{
		// The handler must not be null, because GetInvocationList is called on it directly.
		var eventHandlers = handler.GetInvocationList();

		//
		// Fire the event notification to all subscribers
		//
		foreach( EventHandler<T> eventHandler in eventHandlers )
		{
			// PathTooLongException is dropped silently, other exceptions are traced, and delivery
			// moves on to the next subscriber.
			try
			{
				eventHandler.Invoke( sender, args );
			}
			catch( System.IO.PathTooLongException )
			{
			}
			catch( Exception ex )
			{
				Trace.WriteLine( ex );
			}
		}
	}
}
