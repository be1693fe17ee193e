/*
 * Base event data for a stopped operation: a success flag, a cancellation flag and an error
 * exception. Because the setters are protected, only this class and derived classes can assign
 * them.
 */
using System;

namespace JalvaDor.Contracts.Operations
{
	public class OperationStopEventArgs : EventArgs
	{
		private bool _isSucceeded;
		private bool _isCancelled;
		private Exception _errorException;
		public OperationStopEventArgs()
		{
		}
		public bool IsSucceeded
		{
			get { return _isSucceeded; }
			protected set { _isSucceeded = value; }
		}
		public bool IsCancelled
		{
			get { return _isCancelled; }
			protected set { _isCancelled = value; }
		}
		public Exception ErrorException
		{
			get { return _errorException; }
			protected set { _errorException = value; }
		}
	}
}
