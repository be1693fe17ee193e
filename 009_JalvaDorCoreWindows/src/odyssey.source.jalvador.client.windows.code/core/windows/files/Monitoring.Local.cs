/*
 * Exports the local file-system monitoring service via MEF and delivers each event to its
 * subscribers one by one, so an exception in one handler is caught and the rest still run.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Windows;
using JalvaDor.Contracts.Files.Monitoring.Local;
using JalvaDor.Framework.Core;
using JalvaDor.Framework.Services;
using JalvaDor.Framework.Services.Storage;
using System.ComponentModel.Composition;

#pragma warning disable 67

[Export( typeof( ILocalFileSystemMonitoringService ) )]
internal sealed class LocalFileSystemMonitoringService : ILocalFileSystemMonitoringService, IDisposable
{
	private void FireEvent<T>( EventHandler<T> handler, object sender, T args ) where T : EventArgs
	{
		var eventHandlers = handler.GetInvocationList();

		//
		// Fire the event notification to all subscribers
		//
		foreach( EventHandler<T> eventHandler in eventHandlers )
		{
			// A PathTooLongException is swallowed without a trace, and anything else goes to the
			// Trace output.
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
