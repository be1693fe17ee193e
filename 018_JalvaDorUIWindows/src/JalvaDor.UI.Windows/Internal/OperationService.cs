/*
 * Runs one operation at a time for the shell. ShowOperationUI claims a busy flag under a lock,
 * builds an operation definition from the caller's parameters with resource-string defaults for
 * title and description, and hands it to a freshly composed runner. The flag is released in a
 * finally block whether the run returns or throws, and IsBusy reads it without locking.
 */
using System;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.ComponentModel.Composition;

namespace App.Shell
{
	[Export(typeof(IOperationService))]
	[Export]
	internal sealed class OperationService : IOperationService
	{
		#region Constructors

		public OperationService()
		{
		}

		#endregion

		#region Private Default Payload

		[Import]
		private Lazy<IComponentCompositionService> _componentCompositionServiceCell;

		private IOperationService _operation;

		private readonly object _synchronizationObject = new object();

		/// <summary>
		/// Volatile so IsBusy sees the latest value without taking the lock. Writes still happen
		/// under _synchronizationObject, so the check-and-set in ShowOperationUI is atomic.
		/// </summary>
		private volatile bool _operationStarted;

		#endregion

		#region IOperationService Members

		/// <summary>
		/// Exposes the same lock object ShowOperationUI uses, so callers who lock it are serialized
		/// with the busy-flag check.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return _synchronizationObject;
			}
		}

		public bool IsBusy
		{
			get
			{
				return _operationStarted;
			}
		}

		public void ShowOperationUI<T>(OperationParameters<T> parameters)
		{
			lock (_synchronizationObject)
			{
				// A second call while one runs, including a reentrant call from the same thread,
				// throws instead of waiting.
				if (_operationStarted)
					throw new InvalidOperationException();
				_operationStarted = true;
			}
			try
			{
				RunOperation(parameters);
			}
			finally
			{
				lock (_synchronizationObject)
					_operationStarted = false;
			}
		}

		#endregion

		#region Private Methods

		private void RunOperation<T>(OperationParameters<T> parameters)
		{
			// A non-empty custom title wins. Otherwise the title follows the operation type, and
			// the string set just before the switch remains only for a type the switch doesn't
			// list.
			string title = parameters.CustomTitle;
			if (String.IsNullOrEmpty(title))
			{
				title = ResourceStrings.GetString(1711094057);
				switch (parameters.Type)
				{
					case OperationType.Encryption:
						title = ResourceStrings.GetString(1711094050);
						break;
					case OperationType.Decryption:
						title = ResourceStrings.GetString(1711094064);
						break;
					case OperationType.General:
						title = ResourceStrings.GetString(1711084934);
						break;
				}
			}

			string notice = parameters.CustomDescription;
			// An empty custom description counts as none, the same as the title.
			if (String.IsNullOrEmpty(notice))
				notice = ResourceStrings.GetString(1711094223);

			OperationDefinition<T> definition = new OperationDefinition<T>();
			definition.SetName(title);
			definition.SetTag(parameters.CustomUI);
			definition.SetKey(notice);
			definition.SetState(parameters.DialogOwner);
			definition.SetSyncWork(parameters.Worker);
			definition.SetAsyncWork(parameters.AsyncWorker);
			definition.SetCompletion(parameters.CancellationRequestedCallback);
			definition.SetStopHandler(parameters.StoppedCallback);
			definition.SetRetryCount(1500);
			definition.SetRetryDelay(500);

			OperationRunner<T> runner = new OperationRunner<T>();
			// The runner is created with new rather than by the container, so its imports must be
			// satisfied before Run.
			_componentCompositionServiceCell.Value.SatisfyImportsOnce(runner);
			runner.Run(definition);
			_operation = runner;
		}

		#endregion
	}
}
