// Added: the fields of GoogleStorageUIProvider, lost with the first commit: its nodes, its windows and the
// services it imports (named as its main file uses them).
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Contracts.UI;

internal sealed partial class GoogleStorageUIProvider
{
    ISolutionItem _item;
    readonly List<GoogleStorageSettings> _uis;
    readonly Dictionary<string, ITreeCloudExplorerNode> _nodes;
    CloudExplorerNode _connectionsNode;
    CloudExplorerNode _storageNode;
    int _commonNodeCounter;
    string _project_lastName;
    string _project_lastStage;

    [Import]
    IGoogleCloudConnectionUIService _resources = null;

    [Import]
    IToolWindowsService _toolWindowService = null;

    [Import]
    ICloudExplorerService _cloudExplorerService = null;

    [Import]
    IShellService _shellProvider = null;

    [Import]
    IGoogleFileSystemService _googleFileSystem = null;

    [Import]
    ILocalFileSystemService _localFileSystem = null;

    [Import]
    IFileManagementUIService _fileManagementUI = null;
}
