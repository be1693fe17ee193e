// Added: the service-node record AmazonProjectCloudProvider (amazon/JalvaDor.Amazon/UI/AmazonCloudUIProvider.cs) keeps per
// tool window, lost from the first commit; the members are those that file calls.
using System;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Contracts.Shell.Actions;

internal sealed class ServiceNodeEntry
{
    private ExplorerNode treeNode;
    private AmazonStorageServiceType serviceType;
    private ToolWindow toolWindow;
    private Boolean toolWindowCreated;
    private Object ui;
    private Object fileSystemProvider;
    private UIAction showDeletedObjectsAction;
    private Object alternativeDataProvider;

    public void SetTreeNode(ExplorerNode value) { treeNode = value; }

    public AmazonStorageServiceType GetServiceType() { return serviceType; }
    public void SetServiceType(AmazonStorageServiceType value) { serviceType = value; }

    public ToolWindow GetToolWindow() { return toolWindow; }
    public void SetToolWindow(ToolWindow value) { toolWindow = value; }

    public Boolean IsToolWindowCreated() { return toolWindowCreated; }
    public void SetToolWindowCreated(Boolean value) { toolWindowCreated = value; }

    public Object GetUI() { return ui; }
    public void SetUI(Object value) { ui = value; }

    public Object GetFileSystemProvider() { return fileSystemProvider; }
    public void SetFileSystemProvider(Object value) { fileSystemProvider = value; }

    public UIAction GetShowDeletedObjectsAction() { return showDeletedObjectsAction; }
    public void SetShowDeletedObjectsAction(UIAction value) { showDeletedObjectsAction = value; }

    public Object GetAlternativeDataProvider() { return alternativeDataProvider; }
    public void SetAlternativeDataProvider(Object value) { alternativeDataProvider = value; }

    public String CreateToolWindowHeaderText(String projectName, String suffix)
    {
        return AmazonProjectCloudProvider.CreateToolWindowHeaderTextFromProject(projectName);
    }
}
