// Missing from the first commit: the framework's localized texts that the shell (018) reads, written from their call sites.
namespace JalvaDor.Framework.Globalization
{
    public static class Localization
    {
        /// <summary>The Edit menu's command that opens the settings dialog.</summary>
        public static string SettingsText => "_Settings...";

        /// <summary>The caption of the folder the workspace is synced through (the shared-directory sync).</summary>
        public static string SharedDirectorySelectedFolder => "Selected folder";
    }
}
