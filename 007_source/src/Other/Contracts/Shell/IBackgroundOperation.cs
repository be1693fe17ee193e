/*
 * Cancellable background operation with a running flag.
 */
namespace JalvaDor.Contracts.Shell
{
    public interface IBackgroundOperation
    {
        void Cancel();
        bool IsRunning { get; }
    }
}
