/*
 * Describes an operation to run: its type, an optional title, UI, description and dialog owner, a
 * worker delegate, and a callback taking stop arguments.
 */
using System;

namespace JalvaDor.Contracts.Operations
{
	public class OperationParameters
	{
		public OperationParameters() { }


		public OperationType Type { get; set; }
		public string CustomTitle { get; set; }
		public object CustomUI { get; set; }
		public string CustomDescription { get; set; }
		public object DialogOwner { get; set; }
		public Func<object> Worker { get; set; }
		public Action<OperationStopEventArgs> StoppedCallback { get; set; }


		/// <summary>
		/// Worker is the only member checked; a null Worker throws InvalidOperationException, while
		/// every other member may stay null.
		/// </summary>
		public void Validate()
		{
			if (this.Worker == null)
			{
				throw new InvalidOperationException(Resources.DebugAssertionMessage);
			}
		}
	}
}
