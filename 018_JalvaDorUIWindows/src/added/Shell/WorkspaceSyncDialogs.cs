// Missing from the first commit: the workspace sync dialogs that WorkspaceSyncUIService opens, written from its
// calls: the choice of the sync place (SyncWorkspaceWizard over SyncStorageSelectionWindow), the sync conflict
// question (SyncConflictUI over ConfirmationDialog, SyncConflictDialog), the folder of the shared-directory sync
// (SharedDirectoryConfigurationWizard), and the model of a confirmation (ConfirmationModel, ConfirmationChoice).
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Workspace;
using JalvaDor.Contracts.Workspace.Sync;
using JalvaDor.Contracts.Workspace.Sync.UI;

namespace Dialogs
{
    internal enum ConfirmationChoice { OK, Cancel, No }

    /// <summary>A question and the answer chosen (null while none is, or when the question was closed).</summary>
    internal sealed class ConfirmationModel
    {
        private string message;

        public string GetMessage() => message;

        public void SetMessage(string value) => message = value;

        public ConfirmationChoice? Result { get; set; }

        public void SetChoice(ConfirmationChoice? choice) => Result = choice;
    }

    /// <summary>Asks where the workspace is synced: the sync places available, the current one selected.</summary>
    internal sealed class SyncWorkspaceWizard
    {
        [Import]
        private ISynchronizedStorageService synchronizedStorageService = null;

        [Import]
        private IComponentCompositionService compositionService = null;

        private WorkspaceSyncOptionsUIParameters parameters;

        public void Setup(WorkspaceSyncOptionsUIParameters value) => parameters = value;

        public void Run()
        {
            var options = new SyncOptions();
            options.SetProviders(synchronizedStorageService.Providers.Where(provider => parameters.AvailableProviderIDs.Contains(provider.ID)).ToArray());
            options.SetSyncId(parameters.SelectedProviderID);

            var window = new SyncStorageSelectionWindow();
            compositionService.SatisfyImportsOnce(window);
            window.ViewModel = options;
            window.Owner = parameters.DialogOwner as Window ?? Application.Current?.MainWindow;

            if (window.ShowDialog() != true)
                return;

            parameters.SelectedProviderID = options.GetSyncId();
            parameters.SelectedProviderConfigurationChanged = options.GetEnabled();
        }
    }

    /// <summary>Asks which workspace wins when the one here and the synced one both changed.</summary>
    internal sealed class SyncConflictUI
    {
        private WorkspaceSyncConflictUIParameters parameters;

        public void Setup(WorkspaceSyncConflictUIParameters value) => parameters = value;

        public void Run()
        {
            var model = new ConfirmationModel();
            model.SetMessage(GetMessage(parameters.Type, parameters.ProviderName));

            var dialog = new ConfirmationDialog();
            dialog.SetModel(model);
            dialog.Title = "Workspace Sync";
            dialog.Owner = parameters.DialogOwner as Window ?? Application.Current?.MainWindow;

            parameters.Resolution = null;
            if (dialog.ShowDialog() != true || model.Result == null)
                return;
            parameters.Resolution = GetResolution(parameters.Type, model.Result.Value);
        }

        /// <summary>The question: OK takes the side named first, No the other one.</summary>
        private static string GetMessage(WorkspaceSyncConflictType type, string providerName)
        {
            if (type == WorkspaceSyncConflictType.Save)
                return string.Format("The workspace in {0} has changed since it was loaded. Choose OK to replace it with the workspace of this computer, or No to load the one in {0}.", providerName);
            return string.Format("The workspace has changed on this computer and in {0}. Choose OK to use the workspace in {0}, or No to keep the workspace of this computer and replace the one in {0}.", providerName);
        }

        private static WorkspaceSyncConflictResolution? GetResolution(WorkspaceSyncConflictType type, ConfirmationChoice choice)
        {
            if (choice == ConfirmationChoice.Cancel)
                return null;
            bool first = choice == ConfirmationChoice.OK;
            if (type == WorkspaceSyncConflictType.Save)
                return first ? WorkspaceSyncConflictResolution.UseLocal : WorkspaceSyncConflictResolution.UseRemote;
            return first ? WorkspaceSyncConflictResolution.UseRemote : WorkspaceSyncConflictResolution.UseLocal;
        }
    }

    /// <summary>The question of a conflict between devices that share the workspace: OK, No or Cancel.</summary>
    internal sealed class SyncConflictDialog : Window
    {
        private ConfirmationModel model;

        public void Setup(ConfirmationModel value)
        {
            model = value;
            Title = "Workspace Sync";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            buttons.Children.Add(CreateButton("OK", ConfirmationChoice.OK, isDefault: true));
            buttons.Children.Add(CreateButton("No", ConfirmationChoice.No, isDefault: false));
            buttons.Children.Add(CreateButton("Cancel", ConfirmationChoice.Cancel, isDefault: false));

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = model.GetMessage(), TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            panel.Children.Add(buttons);
            Content = panel;
        }

        public ConfirmationModel GetModel() => model;

        private Button CreateButton(string text, ConfirmationChoice choice, bool isDefault)
        {
            var button = new Button { Content = text, MinWidth = 75, Margin = new Thickness(4, 0, 0, 0), IsDefault = isDefault };
            button.Click += (s, e) =>
            {
                model.SetChoice(choice);
                DialogResult = true;
            };
            return button;
        }
    }

    /// <summary>Asks for the folder through which the workspace is shared.</summary>
    internal sealed class SharedDirectoryConfigurationWizard
    {
        private SharedDirectoryConfigurationParameters parameters;

        public void Setup(SharedDirectoryConfigurationParameters value) => parameters = value;

        public void Run()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Select the folder through which the workspace is shared.";
                dialog.SelectedPath = parameters.SelectedDirectoryPath ?? string.Empty;
                dialog.ShowNewFolderButton = true;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    parameters.SelectedDirectoryPath = dialog.SelectedPath;
            }
        }
    }
}
