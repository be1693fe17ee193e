/*
 * Reports busy state, exposes a SyncRoot object and shows operation UI.
 */
namespace JalvaDor.Contracts.Operations
{
    public interface IOperationService
    {
        bool IsBusy { get; }
        object SyncRoot { get; }
        void ShowOperationUI<T>(OperationParameters<T> parameters);
	}
}
