/*
 * Holds the settings for one operation that yields a T: how it is shown (title, description,
 * custom UI, dialog owner), the work to run either synchronously or as a task, and callbacks for a
 * cancellation request and for the stop. Validate rejects a configuration that has no worker of
 * either kind.
 */
using System;
using System.Threading.Tasks;

namespace JalvaDor.Contracts.Operations
{
	public class OperationParameters<T>
	{
		private OperationType _type;
		private string _customTitle;
		private object _customUI;
		private string _customDescription;
		private object _dialogOwner;
		/// <summary>
		/// Worker and AsyncWorker are alternatives; nothing in this class prefers one over the
		/// other when both are set.
		/// </summary>
		private Func<T> _worker;
		private Func<Task<T>> _asyncWorker;
		private Action _cancellationRequestedCallback;
		private Action<OperationStopEventArgs<T>> _stoppedCallback;
		public OperationParameters()
		{
		}
		public OperationType Type
		{
			get { return _type; }
			set { _type = value; }
		}
		public string CustomTitle
		{
			get { return _customTitle; }
			set { _customTitle = value; }
		}
		public object CustomUI
		{
			get { return _customUI; }
			set { _customUI = value; }
		}
		public string CustomDescription
		{
			get { return _customDescription; }
			set { _customDescription = value; }
		}
		public object DialogOwner
		{
			get { return _dialogOwner; }
			set { _dialogOwner = value; }
		}
		public Func<T> Worker
		{
			get { return _worker; }
			set { _worker = value; }
		}
		public Func<Task<T>> AsyncWorker
		{
			get { return _asyncWorker; }
			set { _asyncWorker = value; }
		}
		public Action CancellationRequestedCallback
		{
			get { return _cancellationRequestedCallback; }
			set { _cancellationRequestedCallback = value; }
		}
		public Action<OperationStopEventArgs<T>> StoppedCallback
		{
			get { return _stoppedCallback; }
			set { _stoppedCallback = value; }
		}
		/// <summary>
		/// Throws InvalidOperationException only when both Worker and AsyncWorker are null; having
		/// both set passes, and nothing else is checked.
		/// </summary>
		public void Validate()
		{
			if (Worker is null && AsyncWorker is null)
				throw new InvalidOperationException("Cannot start an operation with no worker specified.");
		}
	}
}
