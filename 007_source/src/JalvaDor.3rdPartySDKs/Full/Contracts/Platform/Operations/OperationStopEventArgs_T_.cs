/*
 * Adds a typed result, and each constructor sets one outcome: a result also marks success, a bool
 * sets only the cancelled flag, and an exception leaves both flags false.
 */
using System;

namespace JalvaDor.Contracts.Operations
{
	public class OperationStopEventArgs<T> : OperationStopEventArgs
	{
		private T _result;
		public OperationStopEventArgs(T result)
		{
			Result = result;
			IsSucceeded = true;
		}
		public OperationStopEventArgs(bool isCancelled)
		{
			IsCancelled = isCancelled;
		}
		public OperationStopEventArgs(Exception errorException)
		{
			ErrorException = errorException;
		}
		public T Result { get => _result; private set => _result = value; }
	}
}
