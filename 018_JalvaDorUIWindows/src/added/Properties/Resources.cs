// Missing from the first commit: 018's Properties.Resources, lost with the .resx; each text inferred from its call site.
namespace JalvaDor.UI.Windows.Properties
{
    internal static class Resources
    {
        /// <summary>Help menu: opens the About box.</summary>
        internal static string AboutMenuItemText => "_About JalvaDor";

        /// <summary>Help menu: checks for a newer version.</summary>
        internal static string CheckForUpdates => "Check for _Updates";

        /// <summary>Caption of the software update messages, and of the message boxes that name none (MessageBoxAdapter).</summary>
        internal static string UpdateTitle => "JalvaDor";

        /// <summary>Told before the application closes to install an update.</summary>
        internal static string UpdateClosingMessage => "JalvaDor will now close to install the update, and start again when it is installed.";
    }
}
