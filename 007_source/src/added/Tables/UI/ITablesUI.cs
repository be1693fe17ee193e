// Missing from the first commit: the tables window contracts, written from their callers
// (004's AzureStorageCloudProvider opens the window, 018's TablesUIServiceProvider makes it).
using System;
using JalvaDor.Contracts.Tables.Provider;

namespace JalvaDor.Contracts.Tables.UI
{
    /// <summary>A window browsing a storage's tables (namespaces) and their entities.</summary>
    public interface ITablesUI
    {
        /// <summary>Gets the UI framework element.</summary>
        object UI { get; }

        /// <summary>Gets or sets a prefix for settings, so that several windows keep their own.</summary>
        string SettingsPrefix { get; set; }

        /// <summary>Gets or sets the provider the window browses.</summary>
        ITablesProvider TablesProvider { get; set; }

        /// <summary>Gets the text shown after the connection name in the window's title.</summary>
        string TitleSuffix { get; }

        event EventHandler<string> TitleSuffixChanged;

        /// <summary>Shows the list of tables.</summary>
        void OpenNamespaces();

        /// <summary>Shows the entities of one table.</summary>
        void OpenNamespace(string ns);

        /// <summary>Gives the window the keyboard focus (a WPF control's own Focus answers it).</summary>
        bool Focus();

        /// <summary>Shows the selected entities in the Properties tool window.</summary>
        void UpdatePropertiesEditor();
    }

    /// <summary>What a tables window shows: the list of tables or one table's entities.</summary>
    public enum TablesUIMode
    {
        Namespaces,
        Entities
    }

    /// <summary>Makes tables windows.</summary>
    public interface ITablesUIService
    {
        ITablesUI GetTablesUI();
    }
}
