// Added: the lost halves of the metadata editor (AzureBlobPropertyValueEditor, Azure.UI.Windows/AzureContainerMetadataPropertyValueEditor.cs)
// and of the CORS editor (CloudPropertyValueEditor, Azure.UI.Windows/AzureCorsPropertyValueEditor.cs): what each does
// with the value its operation read: it opens the editing window and hands the edited value to the property saving UI,
// which saves it through the storage's saving provider (ChangeType "Metadata" or "Cors").
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Connections;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.MessageBox;

internal sealed partial class AzureBlobPropertyValueEditor
{
    private void ValueQueried(OperationStopEventArgs<IDictionary<string, string>> e)
    {
        if (e.IsCancelled)
            return;

        if (!e.IsSucceeded)
        {
            m_messageBoxService.Value.Show(e.ErrorException.Message, GetPlaceholderText(), MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        var window = new MetadataEditorWindow(e.Result, m_container.GetNodeByID(GetNodePath(), FileSystemNodeProperties.Name).Name);
        m_compositionService.Value.SatisfyImportsOnce(window);
        if (m_shellService.Value.ShowModalDialog(new ShowDialogParameters { Dialog = window }) != true)
            return;

        m_savingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
        {
            Project = m_container.Project,
            ServiceName = m_container.ServiceName,
            ChangeInfos = new[]
            {
                new FilePropertyChangeInfo
                {
                    FileNodeID = GetNodePath(),
                    ChangeType = BlobContainerPropertiesProvider.MetadataPropertyName,
                    NewValue = window.MetadataEntries.ToDictionary(entry => entry.Name, entry => entry.Value)
                }
            }
        });
    }
}

internal sealed partial class CloudPropertyValueEditor
{
    private Task<CorsConfiguration> QueryCorsSettingAsync() => m_queryProc(CancellationToken.None);

    private void ValueQueried(OperationStopEventArgs<CorsConfiguration> e)
    {
        if (e.IsCancelled)
            return;

        if (!e.IsSucceeded)
        {
            m_messageBoxService.Value.Show(e.ErrorException.Message, GetDisplayName(), MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        var cors = e.Result ?? new CorsConfiguration();
        if (!m_editorService.Value.ShowEditorUI(cors, GetDisplayName()))
            return;

        m_savingUIService.Value.ShowSavingChangesUI(new FilePropertySavingChangesParameters
        {
            Project = GetProject(),
            ServiceName = GetDisplayName(),
            ChangeInfos = new[] { new FilePropertyChangeInfo { ChangeType = "Cors", NewValue = cors } }
        });
    }
}
