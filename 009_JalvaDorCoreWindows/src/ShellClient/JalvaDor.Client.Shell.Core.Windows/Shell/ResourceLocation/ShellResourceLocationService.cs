/*
 * Resolves three directories for the shell: a settings folder under the roaming application-data
 * folder, a temporary folder under the system temp path, and the folder holding the entry
 * assembly. The settings and temporary folders share one subfolder name, and only the settings
 * getter creates its folder when it is missing.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using JalvaDor.Contracts.Shell.ResourceLocation;

[Export(typeof(IShellResourceLocationService))]
internal sealed class ShellResourceLocationService : IShellResourceLocationService
{
    /// <inheritdoc/>
    public string SettingsDirectoryPath
    {
        get 
        {
            var result = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), 
                StringResolver.GetString(-1741633978));
            // The folder is created on each read if absent, so callers can write into it right
            // away; the temporary path gets no such check.
            if (!Directory.Exists(result))
            {
                Directory.CreateDirectory(result);
            }

            return result;
        }
    }

    /// <inheritdoc/>
    public string TemporaryDirectoryPath
    {
        get 
        {
            return Path.Combine(
                Path.GetTempPath(), 
                StringResolver.GetString(-1741633978)); 
        }
    }

    /// <inheritdoc/>
    public string InstallationDirectoryPath
    {
        get
        { 
            // Turning EscapedCodeBase into a Uri lets LocalPath give a file-system path with its
            // escapes undone.
            return Path.GetDirectoryName(new System.Uri(Assembly.GetEntryAssembly().EscapedCodeBase).LocalPath);
        }
    }
}
