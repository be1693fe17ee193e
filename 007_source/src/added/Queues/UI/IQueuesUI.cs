// Missing from the first commit: the queues window contracts, written from their callers
// (004's AzureStorageCloudProvider opens the window, 018's QueuesUIService makes it).
using System;
using JalvaDor.Contracts.Queues.Provider;

namespace JalvaDor.Contracts.Queues.UI
{
    /// <summary>A window browsing a storage's queues and their messages.</summary>
    public interface IQueuesUI
    {
        /// <summary>Gets the UI framework element.</summary>
        object UI { get; }

        /// <summary>Gets or sets a prefix for settings, so that several windows keep their own.</summary>
        string SettingsPrefix { get; set; }

        /// <summary>Gets or sets the provider the window browses.</summary>
        IQueuesProvider QueuesProvider { get; set; }

        /// <summary>Gets the text shown after the connection name in the window's title.</summary>
        string TitleSuffix { get; }

        event EventHandler<string> TitleSuffixChanged;

        /// <summary>Shows the list of queues.</summary>
        void OpenQueueList();

        /// <summary>Shows the messages of one queue.</summary>
        void OpenQueue(string queueName);

        /// <summary>Gives the window the keyboard focus (a WPF control's own Focus answers it).</summary>
        bool Focus();
    }

    /// <summary>Makes queues windows.</summary>
    public interface IQueuesUIService
    {
        IQueuesUI GetQueueSystemUI();
    }
}
