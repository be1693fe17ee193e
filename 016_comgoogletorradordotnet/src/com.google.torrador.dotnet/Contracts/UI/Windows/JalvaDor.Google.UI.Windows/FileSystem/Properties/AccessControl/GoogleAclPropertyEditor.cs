using System;
using System.ComponentModel.Composition;
using System.Threading;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Contracts.Shell;
using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.Contracts.FileSystem;

/// <summary>
/// Provides user interface for Google Cloud file system access control list.
/// </summary>
internal sealed partial class GoogleAclPropertyEditor : IPropertyValueEditor
{
    private readonly string nodeID;

    private readonly bool option;

    private IGoogleFileSystemProvider fileSystemProvider;

    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private Lazy<IGoogleAclService> aclService;

    [Import]
    private IShellService shellService;

    [Import]
    private IOperationService operationService;

    private IPropertyValueEditorHost host;

    /// <summary>
    /// Initializes a new instance of the <see cref="GoogleAclPropertyEditor"/> class.
    /// </summary>
    /// <param name="nodeID">
    /// The node ID.
    /// </param>
    /// <param name="fileSystemProvider">
    /// The file system provider.
    /// </param>
    /// <param name="option">
    /// The option passed to the ACL dialog.
    /// </param>
    public GoogleAclPropertyEditor(string nodeID, IGoogleFileSystemProvider fileSystemProvider, bool option)
    {
        this.nodeID = nodeID;
        this.option = option;
        this.fileSystemProvider = fileSystemProvider;
    }

    /// <summary>
    /// Gets the ACL editor mode.
    /// </summary>
    public PropertyValueEditorMode Mode
    {
        get
        {
            return PropertyValueEditorMode.Modal;
        }
    }

    /// <summary>
    /// Shows the ACL editor.
    /// </summary>
    public void ShowModalUi()
    {
        AclEditorState state = new AclEditorState();
        state.owner = this;
        state.showDialog = true;
        state.acl = (GoogleAcl)Host.PropertyItem.Value;
        if (state.acl == null)
        {
            AclOperationState operation = new AclOperationState();
            operation.state = state;
            operation.state.showDialog = false;
            operation.cancellationSource = new CancellationTokenSource();
            using (operation.cancellationSource)
            {
                operationService.ShowOperationUI(new OperationParameters<GoogleAcl>
                {
                    Type = OperationType.Load,
                    AsyncWorker = operation.ee,
                    CancellationRequestedCallback = operation.os,
                    StoppedCallback = operation.state.eb,
                });
            }
        }

        if (state.showDialog)
        {
            CloudConnection.AclDialog dialog = new CloudConnection.AclDialog(nodeID, state.acl, fileSystemProvider, option);
            compositionService.SatisfyImportsOnce(dialog);

            bool? result = shellService.ShowModalDialog(new ShowDialogParameters
            {
                Dialog = dialog
            });
            if (result == true)
            {
                Host.PropertyItem.Value = dialog.pj();
            }
        }
    }

    /// <summary>
    /// Gets or sets the host.
    /// </summary>
    public IPropertyValueEditorHost Host
    {
        get
        {
            return host;
        }

        set
        {
            host = value;
        }
    }

    /// <summary>
    /// Gets the drop down items.
    /// </summary>
    public object[] DropDownItems
    {
        get
        {
            return null;
        }
    }

    private sealed partial class AclEditorState
    {
        public GoogleAclPropertyEditor owner;

        public GoogleAcl acl;

        public bool showDialog;

        public AclEditorState()
        {
        }
    }

    private sealed partial class AclOperationState
    {
        public CancellationTokenSource cancellationSource;

        public AclEditorState state;

        public AclOperationState()
        {
        }
    }
}
