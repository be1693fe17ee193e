// 018's string table, lost to the obfuscator: keyed as the calls are, each text inferred from its call site.
// The shell's entries come first; the Cloud Explorer and file views (issue 11) add theirs in the marked block at the end.
using System.Collections.Generic;

internal static class ResourceStrings
{
    static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
    {
        // shell host and main window (ShellHost, ShellWindow): application property, theme, settings keys, XAML
        { 1711088266, "CompositionService" },
        { 1711095507, "pack://application:,,,/JalvaDor.UI.Windows.Theme;component/Themes/Shell.xaml" },
        { 1711095354, "The main window is ready after {0} ms." },
        { 1711094713, "/JalvaDor.UI.Windows;component/src/drameza-pc/jalvador-desktop/ui/jalvador.ui.windows/shellwindow.xaml" },
        { 1711094721, "MainWindow.Size" },
        { 1711094740, "MainWindow.Location" },
        { 1711094783, "MainWindow.State" },
        { 1711094661, "MainWindow.LeftColumnWidth" },

        // main menu (MainMenuController, ShellHost, MainMenuItemsProvider, WorkspaceExplorerController)
        { 1711093877, "_File" },
        { 1711093761, "_Edit" },
        { 1711093789, "_View" },
        { 1711093801, "_Help" },
        { 1711093862, "Return" },
        { 1711088084, "Enter" },
        { 1711083329, "C" },
        { 1711083353, "Control, Alt" },
        { 1711095473, "Start Page" },
        { 1711088052, "F4" },
        { 1711094454, "Online Help" },
        { 1711094598, "F1" },
        { 1711094650, "Check for Updates" },
        { 1711094533, "https://www.jalvador.com/help" },
        { 1711098229, "New Connection..." },
        { 1711087859, "N" },
        { 1711087875, "Control" },

        // tool windows (ToolWindowsService): tab item styles in the theme
        { 1711095261, "DocumentTabItemStyle" },
        { 1711095089, "ToolWindowTabItemStyle" },

        // operations (OperationService, OperationRunner, OperationStatusWindow)
        { 1711094057, "Operation in Progress" },
        { 1711094050, "Encrypting" },
        { 1711094064, "Decrypting" },
        { 1711084934, "Working" },
        { 1711094223, "Please wait while the operation completes." },
        { 1711094258, "The custom UI of an operation must be a UserControl." },
        { 1711094189, "Several errors occurred:" },
        { 1711095361, "{0}. {1}" },
        { 1711082723, "Error" },
        { 1711095390, "value" },
        { 1711095403, "/JalvaDor.UI.Windows;component/src/dialogs/operationstatuswindow.xaml" },
        { 1711083327, "/JalvaDor.UI.Windows;component/src/dialogs/connectiontestwindow.xaml" },
        { 1711093797, "The operation has no name." },
        { 1711093978, "The operation has neither a UI nor a status text." },
        { 1711093892, "The operation has no work to do." },
        { 1711094085, "The delays of an operation cannot be negative." },

        // focus (FocusManager2)
        { 1711090289, "scope" },

        // sync storage selection (SyncStorageSelectionWindow); metadata keys of SynchronizedStorageProviderMetadataKeys
        { 1711098446, "Change Workspace Sync" },
        { 1711098472, "https://www.jalvador.com/help/workspace-sync" },
        { 1711096606, "LargeImage" },
        { 1711093089, "DisplayName" },

        // the workspace explorer (WorkspaceExplorerController): connections and folders
        { 1711098744, "An item named \"{0}\" already exists in the target folder." },
        { 1711097952, "Move" },
        { 1711097858, "Remove" },
        { 1711084846, "Delete" },
        { 1711088113, "Rename" },
        { 1711088001, "F2" },
        { 1711097873, "Edit Connection..." },
        { 1711097903, "Alt" },
        { 1711097913, "New Folder" },
        { 1711098049, "Add Connection..." },
        { 1711098093, "Remove the connection \"{0}\" from the workspace?" },
        { 1711098005, "Remove Connection" },
        { 1711098045, "Remove the folder \"{0}\" and all the connections in it?" },
        { 1711098209, "Remove Folder" },
        { 1711098141, "the synced folder" },
        { 1711098145, "The workspace is protected by a password. Enter the password to open it." },
        { 1711098320, "The workspace in {0} is protected by a password. Enter the password to open it." },
        { 1711098281, "The workspace in {0} is protected by a password. Enter its password to replace it with the current workspace." },
        { 1711090367, "Workspace Password" },
        { 1711099502, "Use the password of the current workspace" },
        { 1711099415, "Use no password" },

        // folder and workspace naming (RenameDialog2)
        { 1711082598, "Rename Folder" },
        { 1711082506, "Enter a new name for the folder \"{0}\":" },
        { 1711082515, "New Folder" },
        { 1711082535, "Enter a name for the new folder:" },
        { 1711082702, "The name cannot be empty." },
        { 1711082751, "Enter a name." },
        { 1711082641, "An item with this name already exists." },

        // hyperlinks (MiddleClickHyperlink)
        { 1711095578, "IsMiddleButtonPressed" },

        // about (AboutWindow)
        { 1711093134, "Version " },

        // opening files with their programs (FileOpenHelper)
        { 1711099612, @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\" },
        { 1711099539, @"\UserChoice" },
        { 1711099557, "Progid" },
        { 1711099568, @"\shell\open\command" },
        { 1711099738, "%1" },

        // type names (TypeHelpers)
        { 1711082406, "The type name has an unexpected character in its array brackets." },
        { 1711082420, "The type name has an unclosed array bracket." },

        // ---- Cloud Explorer, file views and file windows (issue 11): entries below this line ----
        // file manager (FileManagementControl, FileSystemView, FileListControl, DataObjectFileSource)
        { 1711085744, "{0}.{1}" },
        { 1711085902, "ViewMode" },
        { 1711085919, "FileManager.ViewMode" },
        { 1711085950, "Mode" },
        { 1711085835, "FileManager.Mode" },
        { 1711087299, "LeftPanelWidth" },
        { 1711087318, "%" },
        { 1711087342, "{0}%" },
        { 1711087119, "D" },
        { 1711085983, "InactivePanelBorderStyle" },
        { 1711085986, "ActivePanelBorderStyle" },
        { 1711087183, "InactivePanelBorderStyle" },
        { 1711087210, "ActivePanelBorderStyle" },
        { 1711085846, "CustomToolbarToggleButtonStyle" },
        { 1711086021, "CustomToolbarButtonStyle" },
        { 1711086151, "New " },
        { 1711085955, " (F7)" },
        { 1711087111, "View: Icons" },
        { 1711087138, "View: List" },
        { 1711087683, "SortColumn" },
        { 1711087698, "SortDescending" },
        { 1711088574, "CurrentLocation" },
        { 1711087730, "Loading..." },
        { 1711087621, "Searching..." },
        { 1711087638, "This {0} is empty." },
        { 1711087664, "Create a new {0}" },
        { 1711087998, "Cu_t" },
        { 1711087883, "X" },
        { 1711087889, "_Copy" },
        { 1711087917, "Insert" },
        { 1711087928, "_Paste" },
        { 1711087927, "V" },
        { 1711088079, "Shift" },
        { 1711088091, "_Open" },
        { 1711088096, "O" },
        { 1711088024, "F2" },
        { 1711088019, "Back" },
        { 1711086074, "New Folder" },
        { 1711088042, "F7" },
        { 1711088037, "P_roperties" },
        { 1711087811, "New {0}" },
        { 1711087831, "Open " },
        { 1711087843, " Location" },
        { 1711089231, "Date Modified" },
        { 1711089235, "Descending" },
        { 1711089251, "Ascending" },
        { 1711089266, "Sort By" },
        { 1711089152, "Cannot Open File" },
        { 1711089312, "Uploading Files" },
        { 1711089328, "Select the folder to upload" },
        { 1711089360, "Select the folder to download to" },
        { 1711086828, "SameSourceAndTargetContainers" },
        { 1711089195, "UseOperationGrouping" },
        { 1711089358, "True" },
        { 1711089408, "FileTypeSmallImageLoaded" },
        { 1711089442, "FileTypeLargeImageLoaded" },
        { 1711089604, "SmallImageLoaded" },
        { 1711089646, "LargeImageLoaded" },
        { 1711089491, "PART_PathTextBox" },
        { 1711089531, "SHELLDLL_DefView" },
        { 1711088837, "FileListItemToolTipTemplate" },
        { 1711088842, "Bd" },
        { 1711088867, "Description" },
        { 1711087784, "DragAndDrop" },
        { 1711087805, "\r\n" },
        { 1711087000, "FileNameW" },
        { 1711087013, "FileContents" },
        { 1711087103, "FileGroupDescriptorW" },
        { 1711087755, "JalvaDor.FilesDragAndDropData" },
        { 1711087796, "JalvaDor.ClipboardOwner" },
        // search patterns (FileSystemView.HighlightedNodeSet): the escaped wildcards and their regular expressions
        { 1711086447, "\\*" },
        { 1711088556, ".*" },
        { 1711088551, "\\?" },
        { 1711081002, "." },
        // end of file manager
        // file list sorting (FileNodeComparer): the parent-directory entry stays first
        { 1711088533, ".." },
        // file node annotations (AnnotationOpacityConverter)
        { 1711088297, "Opacity" },
        // CORS methods (CorsMethodsConverter): no method, every method
        { 1711083874, "None" },
        { 1711083889, "All" },
        // properties (StringPropertyValueConverter): the text of a value that differs across the selection
        { 1711090165, "(multiple values)" },
        // local disk properties (FileSystemPropertiesProvider): property IDs and names, the name of a mixed selection
        { 1711088315, "Name" },
        { 1711089111, "(multiple items)" },
        { 1711089150, "Path" },
        { 1711088369, "Size" },
        { 1711088308, "LastModificationTime" },
        { 1711089035, "Last modified" },
        // CORS editor (CorsEditorWindow): menu, title, messages, origin parts, the grid's new-row placeholder
        { 1711084253, "Delete" },
        { 1711084267, "CORS Settings - {0}" },
        { 1711084275, "Select at least one method for each origin." },
        { 1711084360, "No Methods Selected" },
        { 1711084370, "Enter an origin for each entry." },
        { 1711084300, "Empty Origin" },
        { 1711084311, "The origin \"*\" (any origin) must have methods of its own: no other origin may share its set of methods." },
        { 1711084516, "Invalid CORS Configuration" },
        { 1711084418, "The storage accepts at most {0} CORS rules; origins with the same methods make one rule." },
        { 1711083597, "Too Many CORS Rules" },
        { 1711083607, "The origin cannot be empty." },
        { 1711082396, "*" },
        { 1711083534, "http://" },
        { 1711083548, "https://" },
        { 1711083565, "/" },
        { 1711083557, "The origin must be a scheme and a host (with an optional port), such as https://www.example.com." },
        { 1711083736, "This origin is already in the list." },
        { 1711083651, "{NewItemPlaceholder}" },
        // bulk progress (BulkOperationProgressWindow): misuse, annotation keys (title override, the folder paths are shown
        // relative to), the status and details lines, the title with its percentage
        { 1711085238, "The window already follows an operation agent; it cannot follow a controller too." },
        { 1711085430, "The window already follows an operation controller; it cannot follow an agent too." },
        { 1711085366, "BulkOperationTitle" },
        { 1711084012, "ActiveParentNodeID" },
        { 1711085532, "Processing..." },
        { 1711085562, "{0} several items..." },
        { 1711085458, "{0} several items at once..." },
        { 1711084633, "{0} of {1} {2}" },
        { 1711084652, "{0} of {1} files {2}, {3} left" },
        { 1711084547, "{0} of {1} {2} at {3}, {4} left" },
        { 1711084594, "Calculating the size..." },
        { 1711084776, "{0} - {1}%" },
        { 1711084792, "Cancelling..." },
        { 1711084805, "synchronized" },
        { 1711084920, "Preparing the list of items..." },
        // file already exists (FileAlreadyExistsDialog): size and date of each file
        { 1711085076, "{0} bytes, modified {1}" },
        { 1711085093, "N0" },
        // file operation error (FileOperationErrorDialog): what failed, the automatic skip-all countdown, the title
        { 1711083970, "The item could not be written to:" },
        { 1711083978, " could not be deleted:" },
        { 1711083984, "The folder could not be created:" },
        { 1711083810, "Skip All ({0})" },
        { 1711083935, "{0} - Error" },
        // new folder (CreateDirectoryOperation, DirectoryCreationUI): the annotation key of the suggested name
        { 1711086295, "SuggestedName" },
        // PartialTrustCheck (UnsafeAPI_Ex.cs): the attribute that names an assembly's security rule set, and its property
        { 1711079533, "System.Security.SecurityRulesAttribute" },
        { 1711079448, "RuleSet" },
        // MirrorAdorner: the main window's resource it draws beside the element it adorns
        { 1711083126, "MirrorAdornerVisual" },
        // new queue (CreateQueueDialog)
        { 1711092661, "Create Queue" },
        { 1711091782, "Enter a name for the new queue:" },
        // opening a file of a storage (FileOpeningService): the title of its download to a temporary folder
        { 1711089310, "Opening File" },
        // tables windows (issue 16): the property names EntityPropertyValue and EntityRow raise PropertyChanged for
        { 1711096203, "Value" },
        { 1711096318, "Type" },
        { 1711097714, "DisplayOverflowMessage" },
        // TableValueParser: a property type it does not know
        { 1711096250, "Unsupported property type." },
        // SelectableGridBase (the table browser's base): parts of the data grid's template it looks for by name
        { 1711084048, "DG_ScrollViewer" },
        { 1711084091, "PART_ScrollContentPresenter" },
        // EntityPropertyEditorWindow: its title ("Edit Entity", "Add Entity"), its messages and their captions
        { 1711082347, "{0} {1}" },
        { 1711095846, "Edit" },
        { 1711095851, "Add" },
        { 1711095859, "Invalid {0}" },
        { 1711096028, "The name of a key property cannot be changed." },
        { 1711095937, "The type of a key property cannot be changed." },
        { 1711095986, "The value cannot be converted to the property's type." },
        { 1711096074, "A property with this name already exists." },
        { 1711096165, "Invalid Property" },
        // TimestampPropertyCache: its argument's name and the property it answers (the Properties window's "Timestamp")
        { 1711096247, "parameter" },
        { 1711097408, "Timestamp" },
        // end of tables windows
    };

    public static string GetString(int id) => Texts[id];
}
