/*
 * Declares a service whose single method opens the check-for-updates user interface.
 */
namespace JalvaDor.Contracts.SoftwareUpdate
{
    public interface ISoftwareUpdateUiService
    {
        void ShowCheckForUpdatesUI();
    }
}
