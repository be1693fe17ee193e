/*
 * Declares a service that shows the start page, with a separate Initialize method.
 */
namespace JalvaDor.Contracts.Shell.StartPage
{
    public interface IStartPageService
    {
        void Initialize();
        void ShowStartPage();
    }
}
