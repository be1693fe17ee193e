/*
 * Declares a shell service whose single method shows the about box.
 */
namespace JalvaDor.Contracts.Shell
{
    public interface IAboutBoxService
    {
        void ShowAboutBox();
    }
}
