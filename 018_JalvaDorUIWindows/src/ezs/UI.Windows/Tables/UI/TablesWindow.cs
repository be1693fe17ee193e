// Missing from the first commit: the tables window TablesUIServiceProvider makes, written from its callers
// (TablesUIServiceProvider, 004's AzureStorageCloudProvider) and the parts it joins, in its plainest working form.
// The list of the storage's tables is the first commit's TableBrowserView; opening a table shows its entities
// (EntityRowCollection, queried with the filter box) in a grid. Tables are created through the
// ITableOperationsUIControlService's NamespaceDialog, entities added and edited through its EntityPropertyEditorWindow;
// the selected entities are shown in the Properties window (ITablePropertiesService) from the rows (TablePropertyCache).
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.Provider;
using JalvaDor.Contracts.Tables.UI;
using JalvaDor.Contracts.Tables.UI.Operations;
using JalvaDor.Contracts.Tables.UI.Properties;
using EntityGrid = JalvaDor.UI.Windows.Presentation.Controls.DataGrid;

namespace Dialogs
{
    internal sealed class TablesWindow : StorageBrowserControl, ITablesUI
    {
        [Import]
        private IComponentCompositionService compositionService = null;

        [Import]
        private ITableOperationsUIControlService tableOperations = null;

        [Import]
        private Lazy<ITablesContextInfoProviderService> tablesContextInfoProviderService = null;

        [Import]
        private ITablePropertiesService tablePropertiesService = null;

        private readonly TablesTermConverter termConverter = new TablesTermConverter();
        private readonly EntityRowCollection rows = new EntityRowCollection();
        private readonly EntityGrid entityGrid = new EntityGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Extended, HeadersVisibility = DataGridHeadersVisibility.Column };
        private readonly TextBox filterBox = new TextBox { MinWidth = 240, Margin = new Thickness(0, 0, 6, 0), VerticalContentAlignment = VerticalAlignment.Center };
        private readonly TextBlock overflowText = new TextBlock { Margin = new Thickness(4), Visibility = Visibility.Collapsed };
        private readonly Button backButton = new Button();
        private readonly Button queryButton = new Button();
        private readonly Button createButton = new Button();
        private readonly Button deleteButton = new Button();
        private readonly Button addEntityButton = new Button();
        private readonly Button editEntityButton = new Button();
        private readonly Button refreshButton = new Button { Content = "Refresh" };
        private readonly DockPanel entitiesPanel = new DockPanel();
        private TableBrowserView namespacesView;
        private ITablesProvider tablesProvider;
        private string currentNamespace;

        public void Initialize()
        {
            namespacesView = new TableBrowserView();
            compositionService.SatisfyImportsOnce(namespacesView);
            namespacesView.AddItemDoubleClickListener(new EventHandler<string>(OnNamespaceOpened));

            entityGrid.ItemsSource = rows;
            entityGrid.MouseDoubleClick += (sender, e) => EditEntity();
            entityGrid.SelectionChanged += OnEntitySelectionChanged;
            rows.ColumnCollection.CollectionChanged += OnColumnsChanged;
            DockPanel.SetDock(overflowText, Dock.Bottom);
            entitiesPanel.Children.Add(overflowText);
            entitiesPanel.Children.Add(entityGrid);

            backButton.Click += (sender, e) => OpenNamespaces();
            queryButton.Click += (sender, e) => Reload();
            refreshButton.Click += (sender, e) => Reload();
            createButton.Click += (sender, e) => CreateNamespace();
            deleteButton.Click += (sender, e) => Delete();
            addEntityButton.Click += (sender, e) => AddEntity();
            editEntityButton.Click += (sender, e) => EditEntity();
            filterBox.KeyDown += OnFilterKeyDown;
            filterBox.TextChanged += OnFilterTextChanged;

            queryButton.Padding = new Thickness(6, 1, 6, 1);
            queryButton.Content = "Query";
            BuildLayout(new[] { backButton, refreshButton, createButton, addEntityButton, editEntityButton, deleteButton }, filterBox, queryButton);

            UpdateMode();
        }

        public ITablesProvider TablesProvider
        {
            get => tablesProvider;
            set
            {
                tablesProvider = value;
                ITablesContextInfoProvider contextInfoProvider = value == null ? null : tablesContextInfoProviderService.Value.GetProvider(value.Project);
                namespacesView.ContextInfoProvider = contextInfoProvider;
                termConverter.ContextInfoProvider = contextInfoProvider;
                UpdateMode();
                Reload();
            }
        }

        public void OpenNamespaces()
        {
            currentNamespace = null;
            filterBox.Text = string.Empty;
            UpdateMode();
            Reload();
        }

        public void OpenNamespace(string ns)
        {
            currentNamespace = ns;
            filterBox.Text = string.Empty;
            UpdateMode();
            Reload();
        }

        protected override string ErrorCaption => Term("{AggregateNamespace}");

        private TablesUIMode Mode => currentNamespace == null ? TablesUIMode.Namespaces : TablesUIMode.Entities;

        private IProject Project => tablesProvider?.Project;

        private void OnNamespaceOpened(object sender, string ns)
        {
            OpenNamespace(ns);
        }

        private void UpdateMode()
        {
            bool entities = Mode == TablesUIMode.Entities;
            viewHost.Content = entities ? (object)entitiesPanel : namespacesView;
            backButton.Content = Term("All {AggregateNamespace}");
            createButton.Content = Term("Create {SubjectNamespace}");
            addEntityButton.Content = Term("Add {SubjectEntity}");
            editEntityButton.Content = Term("Edit {SubjectEntity}");
            deleteButton.Content = Term(entities ? "Delete {SubjectEntity}" : "Delete {SubjectNamespace}");
            backButton.Visibility = addEntityButton.Visibility = editEntityButton.Visibility = queryButton.Visibility = entities ? Visibility.Visible : Visibility.Collapsed;
            createButton.Visibility = entities ? Visibility.Collapsed : Visibility.Visible;
            filterBox.ToolTip = entities ? "Query filter, such as PartitionKey eq 'a'" : Term("Find {AggregateNamespace} by name");
            SetTitleSuffix(currentNamespace);
            UpdateButtons();
        }

        private string Term(string text)
        {
            return (string)termConverter.Convert(Mode, typeof(string), text, CultureInfo.CurrentCulture);
        }

        private void UpdateButtons()
        {
            bool loaded = tablesProvider != null;
            refreshButton.IsEnabled = createButton.IsEnabled = addEntityButton.IsEnabled = loaded;
            editEntityButton.IsEnabled = loaded && entityGrid.SelectedItems.Count == 1;
            deleteButton.IsEnabled = loaded && (Mode == TablesUIMode.Entities ? entityGrid.SelectedItems.Count > 0 : true);
        }

        private void OnEntitySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtons();
            UpdatePropertiesEditor();
        }

        /// <summary>Shows the selected entities in the Properties window (when the window is activated, or its selection changes).</summary>
        public void UpdatePropertiesEditor()
        {
            var ids = entityGrid.SelectedItems.Cast<EntityRow>().Select(row => row.ID).ToArray();
            if (Mode != TablesUIMode.Entities || ids.Length == 0 || tablesProvider == null)
            {
                return;
            }

            var cache = new TablePropertyCache(rows.ToArray());
            cache.SetPropertyNames(new[] { ResourceStrings.GetString(1711097408) });
            tablePropertiesService.EditProperties(Project, ids, cache);
        }

        private void OnFilterKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && Mode == TablesUIMode.Entities)
            {
                Reload();
                e.Handled = true;
            }
        }

        private void OnFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            if (Mode == TablesUIMode.Namespaces)
            {
                namespacesView.Filter = filterBox.Text.Length == 0 ? null : filterBox.Text;
            }
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            entityGrid.Columns.Clear();
            foreach (DataGridColumn column in rows.ColumnCollection)
            {
                entityGrid.Columns.Add(column);
            }
        }

        private void Reload()
        {
            if (tablesProvider == null)
            {
                return;
            }

            Run(() =>
            {
                if (Mode == TablesUIMode.Namespaces)
                {
                    namespacesView.Items.OverwriteWith(tablesProvider.GetNamespaces().Select(name =>
                    {
                        var holder = new TextHolder();
                        holder.SetText(name);
                        return holder;
                    }));
                }
                else
                {
                    string filter = filterBox.Text.Trim();
                    rows.LoadEntities(tablesProvider.GetEntities(currentNamespace, filter.Length == 0 ? null : filter));
                    UpdateOverflowText();
                }
            });
            UpdateButtons();
        }

        private void UpdateOverflowText()
        {
            bool overflow = rows.Any(row => row.DisplayOverflowMessage);
            overflowText.Text = Term("Only the first " + rows.Count + " {AggregateEntity} are shown; narrow the query to see the others.");
            overflowText.Visibility = overflow ? Visibility.Visible : Visibility.Collapsed;
        }

        private void CreateNamespace()
        {
            var parameters = new CreateNamespaceUIParameters { Project = Project };
            if (!tableOperations.ShowCreateNamespaceUI(parameters))
            {
                return;
            }

            Run(() => tablesProvider.CreateNamespace(parameters.NewNamespaceName));
            Reload();
        }

        private void AddEntity()
        {
            ITableEntity entity = tablesProvider.CreateNewEntity();
            var parameters = new CreateOrEditEntityUIParameters
            {
                Project = Project,
                Entity = entity,
                EditMode = false,
                NewEntityProperties = rows.GetPropertyDescriptions().ToArray()
            };
            if (!tableOperations.ShowCreateOrEditEntityUI(parameters))
            {
                return;
            }

            Run(() =>
            {
                rows.AddEntity(tablesProvider.InsertEntity(currentNamespace, entity));
                UpdateOverflowText();
            });
        }

        private void EditEntity()
        {
            var row = entityGrid.SelectedItems.Count == 1 ? entityGrid.SelectedItem as EntityRow : null;
            if (row == null || tablesProvider == null)
            {
                return;
            }

            ITableEntity entity = null;
            Run(() => entity = tablesProvider.GetEntity(currentNamespace, row.ID));
            if (entity == null)
            {
                Reload();
                return;
            }

            ITableEntityID originalID = row.ID;
            var parameters = new CreateOrEditEntityUIParameters { Project = Project, Entity = entity, EditMode = true };
            if (!tableOperations.ShowCreateOrEditEntityUI(parameters))
            {
                return;
            }

            Run(() =>
            {
                if (parameters.EditMode)
                {
                    rows.UpdateEntityById(tablesProvider.UpdateEntity(currentNamespace, entity), originalID);
                }
                else
                {
                    // A key changed: the editor turned the edit into the creation of an entity under the new keys,
                    // which replaces the one under the old keys.
                    ITableEntity inserted = tablesProvider.InsertEntity(currentNamespace, entity);
                    tablesProvider.DeleteEntities(currentNamespace, new[] { originalID }, null);
                    rows.UpdateEntityById(inserted, originalID);
                }
            });
        }

        private void Delete()
        {
            if (Mode == TablesUIMode.Namespaces)
            {
                var selected = namespacesView.SelectedItems.Cast<TextHolder>().Select(holder => holder.GetText()).ToArray();
                if (selected.Length == 0 || !Confirm(Term("Delete " + (selected.Length == 1 ? "the {SubjectNamespace} '" + selected[0] + "'" : selected.Length + " {AggregateNamespace}") + " and all of its data?")))
                {
                    return;
                }

                Run(() =>
                {
                    foreach (string ns in selected)
                    {
                        tablesProvider.DeleteNamespace(ns);
                    }
                });
                Reload();
            }
            else
            {
                var ids = entityGrid.SelectedItems.Cast<EntityRow>().Select(row => row.ID).ToArray();
                if (ids.Length == 0 || !Confirm(Term("Delete " + ids.Length + " " + (ids.Length == 1 ? "{SubjectEntity}" : "{AggregateEntity}") + "?")))
                {
                    return;
                }

                Run(() => tablesProvider.DeleteEntities(currentNamespace, ids, null));
                Reload();
            }
        }

        private bool Confirm(string question)
        {
            return Confirm(question, Term("Delete"));
        }
    }
}
