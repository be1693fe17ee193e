// Missing from the first commit: written from its implementer (018 SettingsMenuProvider).
namespace JalvaDor.Contracts.Settings.UI
{
    /// <summary>Shows the settings dialog.</summary>
    public interface ISettingsEditingService
    {
        void ShowEditSettingsUI();
    }
}
