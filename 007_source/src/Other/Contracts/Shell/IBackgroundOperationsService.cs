/*
 * Registry of background operations: operations are registered and unregistered, and the current
 * set can be read as an array.
 */
namespace JalvaDor.Contracts.Shell
{
    public interface IBackgroundOperationsService
    {
        IBackgroundOperation[] Operations { get; }
        void RegisterOperation(IBackgroundOperation operation);
        void UnregisterOperation(IBackgroundOperation operation);
    }
}
