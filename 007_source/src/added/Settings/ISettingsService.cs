// Added: typed application settings, as JalvaDor.Core.Windows' SettingsService implements them and the core reads them.
namespace JalvaDor.Contracts.Settings
{
    public interface ISettingsService
    {
        bool TryGetValue<TValue>(string key, out TValue value);
        ISettingsEditor EditSettings();
    }

    /// <summary>An edit transaction over the settings: changes apply on <see cref="Save"/>.</summary>
    public interface ISettingsEditor
    {
        void SetValue<TValue>(string key, TValue value);
        bool RemoveValue(string key);
        void Save();
    }
}
