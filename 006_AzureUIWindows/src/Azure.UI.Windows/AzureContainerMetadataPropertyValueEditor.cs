/*
 * Edits container or blob metadata as a modal property value. ShowModalUi runs a load operation
 * through the operation service. That operation calls the async worker to fetch metadata for the
 * node path and passes the result to ValueQueried when it stops. SetNodePath must be called before
 * ShowModalUi, because the worker reads the path both to look up the node and to build the blob or
 * container reference. The services are imported lazily, so the instance needs its imports
 * satisfied before use.
 */
using System;
using JalvaDor.Contracts.PropertyEditor;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Azure.Contracts.Blobs.FileSystem;
using System.Threading;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Shell.MessageBox;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.ComponentModel.Composition;
using System.Collections.Generic;
using System.Threading.Tasks;

internal sealed partial class AzureBlobPropertyValueEditor : IPropertyValueEditor
{
    /// <summary>
    /// Blob file system provider given at construction; it resolves the node path to a node and to
    /// a blob or container reference.
    /// </summary>
    IAzureBlobFileSystemProvider m_container;

    /// <summary>
    /// The file system node ID...
    /// </summary>
    string m_nodePath;

    [Import]
    private Lazy<IOperationService> m_operationService;

    [Import]
    private Lazy<IMessageBoxService> m_messageBoxService;

    [Import]
    private Lazy<IFilePropertySavingUIService> m_savingUIService;

    [Import]
    private Lazy<IShellService> m_shellService;

    [Import]
    private Lazy<IComponentCompositionService> m_compositionService;

    private IPropertyValueEditorHost m_host;

    string m_placeholderText = "Container Metadata";

    public AzureBlobPropertyValueEditor(IAzureBlobFileSystemProvider container)
    {
        m_container = container;
    }

    public string GetNodePath()
    {
        return m_nodePath;
    }

    public void SetNodePath(string value)
    {
        m_nodePath = value;
    }

    public string GetPlaceholderText()
    {
        return m_placeholderText;
    }

    public void SetPlaceholderText(string value)
    {
        m_placeholderText = value;
    }

    public PropertyValueEditorMode Mode => PropertyValueEditorMode.Modal;

    public void ShowModalUi()
    {
        // The cancellation callback closes over this source, and the using block disposes of it
        // once ShowOperationUI returns.
        var cts = new CancellationTokenSource();
        var operationParameters = new OperationParameters<IDictionary<string, string>>()
        {
            Type = OperationType.Load,
            AsyncWorker = QueryContainerMetadataAsync,
            CancellationRequestedCallback = () => cts.Cancel(),
            StoppedCallback = ValueQueried,
        };

        using (cts)
            m_operationService.Value.ShowOperationUI(operationParameters);
    }

    public IPropertyValueEditorHost Host
    {
        get
        {
            return m_host;
        }

        set
        {
            m_host = value;
        }
    }

    public object[] DropDownItems
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// A node of type File is read as a blob; any other node type is read as a container.
    /// FetchAttributesAsync must finish before Metadata is read, since a fresh reference holds no
    /// server attributes.
    /// </summary>
    async Task<IDictionary<string, string>> QueryContainerMetadataAsync()
    {
        // Check file system node type...
        if (m_container.GetNodeByID(GetNodePath(), FileSystemNodeProperties.ID).NodeType == FileSystemNodeType.File)
        {
            var blob = m_container.GetBlobReference(GetNodePath());
            await blob.FetchAttributesAsync().ConfigureAwait(false);
            return blob.Metadata;
        }
        else
        {
            var container = m_container.GetContainerReference(GetNodePath());
            await container.FetchAttributesAsync().ConfigureAwait(false);
            return container.Metadata;
        }
    }
}
