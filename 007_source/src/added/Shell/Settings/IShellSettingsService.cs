// Added: string settings of the shell, as JalvaDor.Core.Windows' ShellSettingsService implements them.
using System.Collections.Generic;

namespace JalvaDor.Contracts.Shell.Settings
{
    public interface IShellSettingsService
    {
        string GetValue(string key);
        void SetValue(string key, string value);
        IEnumerable<string> Keys { get; }
        void ReloadData();
    }
}
