/*
 * Shows the exit-and-cancel-all UI and reports through its out flag whether the exit was
 * cancelled.
 */
namespace JalvaDor.Contracts.Shell
{
    public interface IBackgroundOperationsUIService
    {
        void ShowExitAndCancelAllOperationsUI(out bool exitWasCancelled);
    }
}
