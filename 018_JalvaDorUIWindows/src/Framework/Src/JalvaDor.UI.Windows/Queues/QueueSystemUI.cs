// Missing from the first commit: the queues window QueuesUIService makes, written from its callers
// (QueuesUIService, 004's AzureStorageCloudProvider) in its plainest working form: a list of the
// storage's queues; opening one lists the messages peeked from it.
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Contracts.Queues.UI;

namespace Dialogs
{
    internal sealed class QueueSystemUI : UserControl, IQueuesUI
    {
        private readonly ListBox list = new ListBox();
        private IQueuesProvider queuesProvider;
        private string currentQueue;
        private string titleSuffix;

        public void Setup()
        {
            Content = list;
            list.MouseDoubleClick += OnListDoubleClick;
        }

        public object UI => this;

        public string SettingsPrefix { get; set; }

        public IQueuesProvider QueuesProvider
        {
            get => queuesProvider;
            set
            {
                queuesProvider = value;
                Reload();
            }
        }

        public string TitleSuffix => titleSuffix;

        public event EventHandler<string> TitleSuffixChanged;

        public void OpenQueueList()
        {
            currentQueue = null;
            Reload();
        }

        public void OpenQueue(string queueName)
        {
            currentQueue = queueName;
            Reload();
        }

        private void OnListDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (currentQueue == null && list.SelectedItem is string queueName)
            {
                OpenQueue(queueName);
            }
        }

        private void Reload()
        {
            SetTitleSuffix(currentQueue);
            if (queuesProvider == null)
            {
                return;
            }
            if (currentQueue == null)
            {
                list.ItemsSource = queuesProvider.GetQueues();
            }
            else
            {
                list.ItemsSource = queuesProvider.PeekMessages(currentQueue)
                                                 .Select(m => m.ID + ": " + m.Content).ToArray();
            }
        }

        private void SetTitleSuffix(string value)
        {
            if (titleSuffix == value)
            {
                return;
            }
            titleSuffix = value;
            TitleSuffixChanged?.Invoke(this, value);
        }
    }
}
