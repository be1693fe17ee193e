/*
 * Event data for a stopped file operation: a stop reason, an exception, the operation's parameters
 * and an untyped tag. Every property has a public setter, so any code holding the object can
 * change them.
 */
using System;

namespace JalvaDor.Contracts.Files.Operations
{
	public class FileOperationStopEventArgs : EventArgs
	{
		private FileOperationStopReason _reason;
		private Exception _exception;
		private FileOperationParameters _operation;
		private object _tag;
		public FileOperationStopEventArgs()
		{
		}
		public FileOperationStopReason Reason
		{
			get { return _reason; }
			set { _reason = value; }
		}
		public Exception Exception
		{
			get { return _exception; }
			set { _exception = value; }
		}
		public FileOperationParameters Operation
		{
			get { return _operation; }
			set { _operation = value; }
		}
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}
	}
}
