// Added: the field half of AzureStorageCloudProvider (BELVOVEX/AzureStorageCloudProvider.cs), lost from the first
// commit: the state and the imported services that file uses, joined to the contracts that exist.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.Queues;
using JalvaDor.Azure.Contracts.Tables;
using JalvaDor.Azure.Contracts.UI;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Queues.UI;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Contracts.Tables.UI;

internal sealed partial class AzureStorageCloudProvider
{
    private ISolutionItem solutionItem;
    private readonly List<ServiceToolWindowItem> toolWindows;
    private readonly Dictionary<string, ITreeCloudExplorerNode> nodesById;
    private CloudExplorerNode rootNode;
    private CloudExplorerNode blobStorageNode;
    private CloudExplorerNode tableStorageNode;
    private CloudExplorerNode queueStorageNode;
    private int fileCounter;
    private int tableCounter;
    private int queueCounter;
    private string cachedProjectName;
    private string cachedPropertyValue;
    private string cachedCdnEndpoint;
    private bool cachedIsBlobStorage;

    [Import]
    private IAzureCloudConnectionUIService imageResources;

    [Import]
    private IToolWindowsService toolWindowManager;

    [Import]
    private ICloudExplorerService explorerNodeRegistry;

    [Import]
    private IShellService waitCursorService;

    [Import]
    private IAzureFileSystemService azureFileSystemProviders;

    [Import]
    private ILocalFileSystemService localFileSystemProviders;

    [Import]
    private IFileManagementUIService fileManagementFactory;

    [Import]
    private ITablesUIService tablesUiFactory;

    [Import]
    private IAzureTablesService tableProviders;

    [Import]
    private IQueuesUIService queuesUiFactory;

    [Import]
    private IAzureQueuesService queueProviders;

    [Import]
    private Lazy<IShellSettingsService> settingsStore;

    [Import]
    private Lazy<IAzureConnectionService> connectionService;
}
