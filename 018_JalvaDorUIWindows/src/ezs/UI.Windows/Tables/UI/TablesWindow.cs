// Missing from the first commit: the tables window TablesUIServiceProvider makes, written from its callers
// (TablesUIServiceProvider, 004's AzureStorageCloudProvider) in its plainest working form: a list of the
// storage's tables; opening one lists its entities (partition and row keys, timestamp).
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.Tables.Provider;
using JalvaDor.Contracts.Tables.UI;

namespace Dialogs
{
    internal sealed class TablesWindow : UserControl, ITablesUI
    {
        private readonly ListBox list = new ListBox();
        private ITablesProvider tablesProvider;
        private string currentNamespace;
        private string titleSuffix;

        public void Initialize()
        {
            Content = list;
            list.MouseDoubleClick += OnListDoubleClick;
        }

        public object UI => this;

        public string SettingsPrefix { get; set; }

        public ITablesProvider TablesProvider
        {
            get => tablesProvider;
            set
            {
                tablesProvider = value;
                Reload();
            }
        }

        public string TitleSuffix => titleSuffix;

        public event EventHandler<string> TitleSuffixChanged;

        public void OpenNamespaces()
        {
            currentNamespace = null;
            Reload();
        }

        public void OpenNamespace(string ns)
        {
            currentNamespace = ns;
            Reload();
        }

        // This plain window lists entities as text and keeps no selected entity to show in the Properties window.
        public void UpdatePropertiesEditor()
        {
        }

        private void OnListDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (currentNamespace == null && list.SelectedItem is string ns)
            {
                OpenNamespace(ns);
            }
        }

        private void Reload()
        {
            SetTitleSuffix(currentNamespace);
            if (tablesProvider == null)
            {
                return;
            }
            if (currentNamespace == null)
            {
                list.ItemsSource = tablesProvider.GetNamespaces();
            }
            else
            {
                list.ItemsSource = tablesProvider.GetEntities(currentNamespace, null).Select(FormatEntity).ToArray();
            }
        }

        private static string FormatEntity(ITableEntity entity)
        {
            string keys = string.Join(", ", entity.ID.KeyNames.Select(name => name + " = " + entity.ID.GetKey(name).Value));
            return keys + ", Timestamp = " + entity.Timestamp;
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
