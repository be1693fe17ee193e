// Added: the field half of AmazonProjectCloudProvider (amazon/JalvaDor.Amazon/UI/AmazonCloudUIProvider.cs), lost from the
// first commit: the state and the imported services that file uses, joined to the contracts that exist.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Amazon.Contracts.Versioning;
using JalvaDor.Amazon.Contracts.Versioning.UI;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.Contracts.Shell.ToolWindows;

internal sealed partial class AmazonProjectCloudProvider
{
    private ISolutionItem solutionItem;
    private ExplorerNode projectNode;
    private ExplorerNode blobStorageNode;
    private readonly List<ServiceNodeEntry> serviceNodes;
    private readonly Dictionary<String, ITreeCloudExplorerNode> nodesById;
    private Int32 nodeSequence;
    private String projectName;
    private String projectPropertyValue;

    [Import]
    private IAmazonCloudConnectionUIService m_cloudIconReferenceResolver;

    [Import]
    private IAmazonFileVersioningUIService m_amazonIconReferenceResolver;

    [Import]
    private IToolWindowsService m_windowManager;

    [Import]
    private ICloudExplorerService m_cloudExplorerNodeManager;

    [Import]
    private IShellService m_uiDispatcher;

    [Import]
    private IAmazonFileSystemService m_amazonStorageAccountProviderFactory;

    [Import]
    private ILocalFileSystemService m_localFileSystemProviderFactory;

    [Import]
    private IFileManagementUIService m_fileManagementUiFactory;

    [Import]
    private IAmazonFileVersioningService m_amazonStorageHelper;

    [Import]
    private IShellSettingsService m_uiConfigurationManager;
}
