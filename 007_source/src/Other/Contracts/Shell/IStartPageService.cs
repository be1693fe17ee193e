namespace JalvaDor.Contracts.Shell
{
    public interface IStartPageService
    {
        void Initialize();
        void ShowStartPage();
    }
}
