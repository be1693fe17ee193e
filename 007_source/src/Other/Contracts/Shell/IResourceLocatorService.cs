/*
 * Exposes the shell's settings, temporary and installation directory paths as read-only strings.
 */
namespace JalvaDor.Contracts.Shell.ResourceLocation
{
    public interface IShellResourceLocationService
    {
        string SettingsDirectoryPath { get; }
        string TemporaryDirectoryPath { get; }
        string InstallationDirectoryPath { get; }
    }
}
