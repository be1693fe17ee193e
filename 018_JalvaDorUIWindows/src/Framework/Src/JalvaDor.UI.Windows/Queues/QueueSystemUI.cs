// Missing from the first commit: the queues window QueuesUIService makes, written from its callers
// (QueuesUIService, 004's AzureStorageCloudProvider) and the parts it joins, in its plainest working form: a list of
// the storage's queues; opening one lists the messages peeked from it. Queues are created and messages added and
// viewed through the IQueueOperationsUIControlService's dialogs (CreateQueueDialog, MessageDialog, ViewMessageDialog);
// queues are deleted and cleared, messages dequeued, through the provider.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Contracts.Queues.UI;
using JalvaDor.Contracts.Queues.UI.Operations;

namespace Dialogs
{
    internal sealed class QueueSystemUI : StorageBrowserControl, IQueuesUI
    {
        // The queue message defaults CreateMessageUIParameters names: 7 days to live, visible after 10 seconds.
        private const int DefaultTimeToLiveSeconds = 7 * 24 * 60 * 60;
        private const int DefaultDelaySeconds = 10;

        [Import]
        private IQueueOperationsUIControlService queueOperations = null;

        private readonly ListBox queueList = new ListBox();
        private readonly DataGrid messageGrid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single, HeadersVisibility = DataGridHeadersVisibility.Column };
        private readonly Button backButton = new Button { Content = "All Queues" };
        private readonly Button refreshButton = new Button { Content = "Refresh" };
        private readonly Button createButton = new Button { Content = "Create Queue" };
        private readonly Button deleteButton = new Button { Content = "Delete Queue" };
        private readonly Button addMessageButton = new Button { Content = "Add Message" };
        private readonly Button viewMessageButton = new Button { Content = "View Message" };
        private readonly Button dequeueButton = new Button { Content = "Dequeue Message" };
        private readonly Button clearButton = new Button { Content = "Clear Queue" };
        private IQueuesProvider queuesProvider;
        private string currentQueue;

        public void Setup()
        {
            queueList.MouseDoubleClick += OnListDoubleClick;
            queueList.SelectionChanged += (sender, e) => UpdateButtons();
            messageGrid.MouseDoubleClick += (sender, e) => ViewMessage();
            messageGrid.SelectionChanged += (sender, e) => UpdateButtons();
            messageGrid.Columns.Add(new DataGridTextColumn { Header = "ID", Binding = new Binding("ID") });
            messageGrid.Columns.Add(new DataGridTextColumn { Header = "Message", Binding = new Binding("Content"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            messageGrid.Columns.Add(new DataGridTextColumn { Header = "Inserted", Binding = new Binding("InsertionTime") });
            messageGrid.Columns.Add(new DataGridTextColumn { Header = "Expires", Binding = new Binding("ExpirationTime") });
            messageGrid.Columns.Add(new DataGridTextColumn { Header = "Dequeue Count", Binding = new Binding("DequeueCount") });

            backButton.Click += (sender, e) => OpenQueueList();
            refreshButton.Click += (sender, e) => Reload();
            createButton.Click += (sender, e) => CreateQueue();
            deleteButton.Click += (sender, e) => DeleteQueue();
            addMessageButton.Click += (sender, e) => AddMessage();
            viewMessageButton.Click += (sender, e) => ViewMessage();
            dequeueButton.Click += (sender, e) => DequeueMessage();
            clearButton.Click += (sender, e) => ClearQueue();

            BuildLayout(new[] { backButton, refreshButton, createButton, deleteButton, addMessageButton, viewMessageButton, dequeueButton, clearButton });

            UpdateMode();
        }

        protected override string ErrorCaption => "Queues";

        public IQueuesProvider QueuesProvider
        {
            get => queuesProvider;
            set
            {
                queuesProvider = value;
                Reload();
            }
        }

        public void OpenQueueList()
        {
            currentQueue = null;
            UpdateMode();
            Reload();
        }

        public void OpenQueue(string queueName)
        {
            currentQueue = queueName;
            UpdateMode();
            Reload();
        }

        private string SelectedQueue => currentQueue ?? queueList.SelectedItem as string;

        private void OnListDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (currentQueue == null && queueList.SelectedItem is string queueName)
            {
                OpenQueue(queueName);
            }
        }

        private void UpdateMode()
        {
            bool messages = currentQueue != null;
            viewHost.Content = messages ? (object)messageGrid : queueList;
            backButton.Visibility = addMessageButton.Visibility = viewMessageButton.Visibility = dequeueButton.Visibility = messages ? Visibility.Visible : Visibility.Collapsed;
            createButton.Visibility = messages ? Visibility.Collapsed : Visibility.Visible;
            SetTitleSuffix(currentQueue);
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            bool loaded = queuesProvider != null;
            refreshButton.IsEnabled = createButton.IsEnabled = addMessageButton.IsEnabled = dequeueButton.IsEnabled = loaded;
            deleteButton.IsEnabled = clearButton.IsEnabled = loaded && SelectedQueue != null;
            viewMessageButton.IsEnabled = messageGrid.SelectedItem != null;
        }

        private void Reload()
        {
            if (queuesProvider == null)
            {
                return;
            }

            Run(() =>
            {
                if (currentQueue == null)
                {
                    queueList.ItemsSource = queuesProvider.GetQueues();
                }
                else
                {
                    messageGrid.ItemsSource = queuesProvider.PeekMessages(currentQueue);
                }
            });
            UpdateButtons();
        }

        private void CreateQueue()
        {
            var parameters = new CreateQueueUIParameters { Project = queuesProvider.Project };
            queueOperations.ShowCreateQueueUI(parameters);
            if (parameters.NewQueueName == null)
            {
                return;
            }

            Run(() => queuesProvider.CreateQueue(parameters.NewQueueName));
            Reload();
        }

        private void DeleteQueue()
        {
            string queueName = SelectedQueue;
            if (queueName == null || !Confirm("Delete the queue '" + queueName + "' and all of its messages?", "Delete Queue"))
            {
                return;
            }

            Run(() => queuesProvider.DeleteQueue(queueName));
            OpenQueueList();
        }

        private void ClearQueue()
        {
            string queueName = SelectedQueue;
            if (queueName == null || !Confirm("Delete all messages of the queue '" + queueName + "'?", "Clear Queue"))
            {
                return;
            }

            Run(() => queuesProvider.ClearQueue(queueName));
            Reload();
        }

        private void AddMessage()
        {
            var parameters = new CreateMessageUIParameters { SettingsPrefix = SettingsPrefix };
            queueOperations.ShowCreateMessageUI(parameters);
            if (parameters.Content == null)
            {
                return;
            }

            Run(() => queuesProvider.InsertMessage(currentQueue, parameters.Content, parameters.TTL ?? DefaultTimeToLiveSeconds, parameters.Delay ?? DefaultDelaySeconds));
            Reload();
        }

        private void ViewMessage()
        {
            if (messageGrid.SelectedItem is IQueueMessage message)
            {
                queueOperations.ShowViewMessageUI(new ViewMessageUIParameters { Message = message, SettingsPrefix = SettingsPrefix });
            }
        }

        private void DequeueMessage()
        {
            Run(() => queuesProvider.GetMessage(currentQueue));
            Reload();
        }
    }
}
