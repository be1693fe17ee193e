namespace JalvaDor.Contracts.Shell
{
    public interface IResourceLocatorService
    {
        string SettingsDirectoryPath { get; }
        string TemporaryDirectoryPath { get; }
        string InstallationDirectoryPath { get; }
    }
}
