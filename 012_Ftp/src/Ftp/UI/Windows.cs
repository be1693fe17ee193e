#pragma warning disable 0108, 0114, 1591
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using JalvaDor.Contracts.Cloud.Provider.UI.EditOrCreateConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.FileSystem.UI.Support;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.PropertyEditor;
using JalvaDor.Ftp.Contracts;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.FileSystem;
using JalvaDor.Ftp.Contracts.Support;
using JalvaDor.Ftp.Contracts.UI;
using JalvaDor.Windows.Contracts.Files.Properties;
using Gapotchenko.FX.Threading.Async;
using RW = global::System.Windows;

#region PropertiesServiceProviderFactory
[Export(typeof(IFileSystemPropertiesServiceProviderFactory))]
internal sealed class PropertiesServiceProviderFactory : IFileSystemPropertiesServiceProviderFactory {
    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private IFtpConnectionService connectionService;

    public PropertiesServiceProviderFactory() {
    }

    public bool TryGetProvider(IProject project, string secondaryPath, out IFileSystemPropertiesServiceProvider providerObj) {
        if (!this.connectionService.IsProjectValid(project)) {
            providerObj = null;
            return false;
        }
        var provider = new PropertiesServiceProvider();
        this.compositionService.SatisfyImportsOnce(provider);
        provider.SetProject(project);
        providerObj = provider;
        return true;
    }
}
#endregion

#region EditOrCreateState
internal sealed class EditOrCreateState {
    private IProject project;

    private EditOrCreateConnectionMode editor;

    private bool confirmed;

    public EditOrCreateState() {
    }

    public IProject GetProject() => this.project;

    public void SetProject(IProject value) {
        this.project = value;
    }

    public EditOrCreateConnectionMode GetEditor() => this.editor;

    public void SetEditor(EditOrCreateConnectionMode value) {
        this.editor = value;
    }

    public bool IsConfirmed() => this.confirmed;

    public void SetConfirmed(bool value) {
        this.confirmed = value;
    }
}
#endregion

#region PropertiesServiceProvider
internal sealed partial class PropertiesServiceProvider : FileSystemPropertiesServiceProviderBase, IFileSystemPropertiesServiceProvider {
    [Import]
    private IPropertyEditorService propertyEditorService;

    [Import]
    private IFtpFileSystemService fileSystemService;

    private IProject project;

    public PropertiesServiceProvider() {
    }

    public IProject GetProject() => this.project;

    public void SetProject(IProject value) {
        this.project = value;
    }

    public async Task<PropertyEditorLoadingResult> LoadPropertiesAsync(string[] paths, string primaryPath, CancellationToken cancellationToken) {
        var context = new LoadContext();
        context.Paths = paths;
        context.Owner = this;
        if (context.Paths == null || context.Paths.Length == 0) {
            return null;
        }
        context.Provider = this.fileSystemService.GetProvider(this.GetProject());
        context.ContextInfo = this.fileSystemService.GetContextInfoProvider(context.Provider.Project);
        IFileSystemNode[] nodes = await AsyncBridge.RunAsynchronously<IFileSystemNode[]>(new Func<IFileSystemNode[]>(context.LoadNodes), cancellationToken).ConfigureAwait(false);
        cancellationToken.ThrowIfCancellationRequested();
        var nameItem = new PropertyItem {
            ID = EncryptedStrings.Get(621652441),
            Name = EncryptedStrings.Get(621652441),
            IsEditable = nodes.Length == 1 && context.ContextInfo.CanRename(context.Provider.GetParentNodeID(context.Paths[0])),
            Tag = context.Paths,
            Value = Enumerable.Count(Enumerable.GroupBy(nodes, node => node.Name)) > 1 ? EncryptedStrings.Get(621652434) : nodes[0].Name
        };
        nameItem.ValidateValue += new EventHandler<ValidatePropertyValueEventArgs>(OnValidateNameValue);
        nameItem.ValueChanged += new EventHandler<PropertyValueChangedEventArgs>(context.OnNameValueChanged);
        cancellationToken.ThrowIfCancellationRequested();
        var pathItem = new PropertyItem {
            ID = EncryptedStrings.Get(621652469),
            Name = EncryptedStrings.Get(621652469),
            IsEditable = false,
            Tag = context.Paths,
            Value = Enumerable.Count(Enumerable.GroupBy(nodes, node => node.Path)) > 1 ? null : nodes[0].Path
        };
        cancellationToken.ThrowIfCancellationRequested();
        var modifiedItem = new PropertyItem {
            ID = EncryptedStrings.Get(621652462),
            Name = EncryptedStrings.Get(621652364),
            IsEditable = false,
            Tag = context.Paths,
            ValueConverter = this.propertyEditorService.CreateDateTimePropertyValueConverter()
        };
        DateTime? modified;
        if (Enumerable.Count(Enumerable.GroupBy(nodes, node => node.LastModificationTimeUtc)) <= 1) {
            modified = nodes[0].LastModificationTimeUtc;
        }
        else {
            modified = null;
        }
        modifiedItem.Value = modified;
        cancellationToken.ThrowIfCancellationRequested();
        PropertyItem[] properties;
        if (Enumerable.Count(nodes, new Func<IFileSystemNode, bool>(IsSizeApplicable)) == nodes.Length) {
            var sizeItem = new PropertyItem {
                ID = EncryptedStrings.Get(621652413),
                Name = EncryptedStrings.Get(621652413),
                IsEditable = false,
                Tag = context.Paths,
                ValueConverter = this.propertyEditorService.CreateFileSizePropertyValueConverter(true)
            };
            long? size;
            if (Enumerable.Count(Enumerable.GroupBy(nodes, node => node.Size)) <= 1) {
                size = nodes[0].Size;
            }
            else {
                size = null;
            }
            sizeItem.Value = size;
            cancellationToken.ThrowIfCancellationRequested();
            properties = new PropertyItem[] {
                nameItem,
                modifiedItem,
                sizeItem,
                pathItem
            };
        }
        else {
            var propertyList = new List<PropertyItem>();
            propertyList.Add(nameItem);
            if (modifiedItem.Value != null) {
                propertyList.Add(modifiedItem);
            }
            propertyList.Add(pathItem);
            properties = propertyList.ToArray();
        }
        string[] typeTitles = Enumerable.ToArray(Enumerable.Select(context.Paths, new Func<string, string>(context.GetTypeTitle)));
        string typeTitle = Enumerable.Count(Enumerable.GroupBy(typeTitles, new Func<string, string>(GetTypeTitleKey))) > 1 ? null : typeTitles[0];
        return new PropertyEditorLoadingResult {
            Properties = properties,
            Title = nameItem.Value as string,
            TypeTitle = typeTitle
        };
    }

    private sealed partial class LoadContext {
        public string[] Paths;

        public IFtpFileSystemProvider Provider;

        public PropertiesServiceProvider Owner;

        public IFileSystemContextInfoProvider ContextInfo;

        public Func<string, IFileSystemNode> NodeResolver;

        public LoadContext() {
        }
    }
}
#endregion

#region EditOrCreateConnectionUIProvider
internal sealed class EditOrCreateConnectionUIProvider : IEditOrCreateCloudConnectionUIProvider {
    private EditOrCreateConnectionMode mode;

    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private IProjectService projectService;

    public EditOrCreateConnectionUIProvider(EditOrCreateConnectionMode mode) {
        this.mode = mode;
    }

    public bool ShowEditOrCreateCloudConnectionUI(EditOrCreateCloudConnectionUIParameters eccCloudUIParameters) {
        var window = new FtpConnectionUI.FtpProjectEditWindow();
        this.compositionService.SatisfyImportsOnce(window);
        var state = new EditOrCreateState();
        state.SetEditor(this.mode);
        state.SetProject(eccCloudUIParameters.Project);
        if (this.mode == EditOrCreateConnectionMode.Create && eccCloudUIParameters.Project == null) {
            var project = this.projectService.CreateProject(eccCloudUIParameters.Parent);
            project.SetFtpProjectType();
            state.SetProject(project);
        }
        window.SetEditor(state);
        window.Owner = eccCloudUIParameters.DialogOwner as RW.Window ?? RW.Application.Current.MainWindow;
        var dialogResult = window.ShowDialog();
        if (dialogResult.Value && state.IsConfirmed()) {
            eccCloudUIParameters.Project = state.GetProject();
            return true;
        }
        return false;
    }
}
#endregion

#region FileSystemUISupportProviderFactory
[Export(typeof(IFileSystemUISupportProviderFactory))]
internal sealed class FileSystemUISupportProviderFactory : IFileSystemUISupportProviderFactory {
    [Import]
    private IComponentCompositionService compositionService;

    [Import]
    private IFtpConnectionService connectionService;

    public FileSystemUISupportProviderFactory() {
    }

    public bool TryGetProvider(IProject project, out IFileSystemUISupportProvider providerObj) {
        if (!this.connectionService.IsProjectValid(project)) {
            providerObj = null;
            return false;
        }
        providerObj = new FileSystemUISupportProvider();
        this.compositionService.SatisfyImportsOnce(providerObj);
        return true;
    }
}
#endregion

#region ImageResources
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ImageResources {
    private static ResourceManager resourceManager;

    private static CultureInfo resourceCulture;

    internal ImageResources() {
    }

    internal static ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(ImageResources.resourceManager, null)) {
            ImageResources.resourceManager = new ResourceManager(EncryptedStrings.Get(621652581), typeof(ImageResources).Assembly);
        }
        return ImageResources.resourceManager;
    }

    internal static CultureInfo GetResourceCulture() {
        return ImageResources.resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo value) {
        ImageResources.resourceCulture = value;
    }

    internal static Bitmap GetConnectionImage() {
        return ((Bitmap)(ImageResources.GetResourceManager().GetObject(EncryptedStrings.Get(621652510), ImageResources.resourceCulture)));
    }

    internal static Bitmap GetCloudImage() {
        return ((Bitmap)(ImageResources.GetResourceManager().GetObject(EncryptedStrings.Get(621652490), ImageResources.resourceCulture)));
    }
}
#endregion

#region FileSystemUISupportProvider
internal sealed class FileSystemUISupportProvider : IFileSystemUISupportProvider {
    public FileSystemUISupportProvider() {
    }

    public object FileSystemImage {
        get {
            return ImageResources.GetConnectionImage();
        }
    }
}
#endregion

#region EditOrCreateConnectionUIProviderFactory
[Export(typeof(IEditOrCreateCloudConnectionUIProviderFactory))]
internal sealed class EditOrCreateConnectionUIProviderFactory : IEditOrCreateCloudConnectionUIProviderFactory {
    [Import]
    private IFtpCloudSupportService cloudSupportService;

    [Import]
    private IFtpConnectionService connectionService;

    [Import]
    private IComponentCompositionService compositionService;

    public EditOrCreateConnectionUIProviderFactory() {
    }

    public bool TryGetCreateCloudConnectionUIProvider(string cloudTypeID, out IEditOrCreateCloudConnectionUIProvider providerObj) {
        providerObj = null;
        if (!this.cloudSupportService.CloudTypeID.Equals(cloudTypeID)) {
            return false;
        }
        providerObj = new EditOrCreateConnectionUIProvider(EditOrCreateConnectionMode.Create);
        this.compositionService.SatisfyImportsOnce(providerObj);
        return true;
    }

    public bool TryGetEditCloudConnectionUIProvider(ISolutionItem solutionItem, out IEditOrCreateCloudConnectionUIProvider providerObj) {
        providerObj = null;
        IProject project = solutionItem as IProject;
        if (project == null) {
            return false;
        }
        if (!this.connectionService.IsProjectValid(project)) {
            return false;
        }
        providerObj = new EditOrCreateConnectionUIProvider(EditOrCreateConnectionMode.Edit);
        this.compositionService.SatisfyImportsOnce(providerObj);
        return true;
    }
}
#endregion

#region FtpProxySettings
internal sealed class FtpProxySettings {
    private bool proxyEnabled;

    private global::Rebex.Net.FtpProxyType proxyType;

    private string proxyHost;

    private string proxyUser;

    private string proxyPassword;

    private int proxyPort;

    private bool useSsl;

    private bool keepAlive;

    private int timeoutSeconds;

    private string proxyScript;

    private string proxyRealm;

    public FtpProxySettings() {
    }

    public bool GetProxyEnabled() {
        return this.proxyEnabled;
    }

    public void SetProxyEnabled(bool value) {
        this.proxyEnabled = value;
    }

    public global::Rebex.Net.FtpProxyType GetProxyType() {
        return this.proxyType;
    }

    public void SetProxyType(global::Rebex.Net.FtpProxyType value) {
        this.proxyType = value;
    }

    public string GetProxyHost() {
        return this.proxyHost;
    }

    public void SetProxyHost(string value) {
        this.proxyHost = value;
    }

    public string GetProxyUser() {
        return this.proxyUser;
    }

    public void SetProxyUser(string value) {
        this.proxyUser = value;
    }

    public string GetProxyPassword() {
        return this.proxyPassword;
    }

    public void SetProxyPassword(string value) {
        this.proxyPassword = value;
    }

    public int GetProxyPort() {
        return this.proxyPort;
    }

    public void SetProxyPort(int value) {
        this.proxyPort = value;
    }

    public bool GetUseSsl() {
        return this.useSsl;
    }

    public void SetUseSsl(bool value) {
        this.useSsl = value;
    }

    public bool GetKeepAlive() {
        return this.keepAlive;
    }

    public void SetKeepAlive(bool value) {
        this.keepAlive = value;
    }

    public int GetTimeoutSeconds() {
        return this.timeoutSeconds;
    }

    public void SetTimeoutSeconds(int value) {
        this.timeoutSeconds = value;
    }

    public string GetProxyScript() {
        return this.proxyScript;
    }

    public void SetProxyScript(string value) {
        this.proxyScript = value;
    }

    public string GetProxyRealm() {
        return this.proxyRealm;
    }

    public void SetProxyRealm(string value) {
        this.proxyRealm = value;
    }

    public FtpProxySettings Clone() {
        var clone = new FtpProxySettings();
        clone.SetUseSsl(this.GetUseSsl());
        clone.SetKeepAlive(this.GetKeepAlive());
        clone.SetProxyEnabled(this.GetProxyEnabled());
        clone.SetProxyRealm(this.GetProxyRealm());
        clone.SetProxyScript(this.GetProxyScript());
        clone.SetProxyHost(this.GetProxyHost());
        clone.SetProxyUser(this.GetProxyUser());
        clone.SetProxyPassword(this.GetProxyPassword());
        clone.SetProxyPort(this.GetProxyPort());
        clone.SetProxyType(this.GetProxyType());
        clone.SetTimeoutSeconds(this.GetTimeoutSeconds());
        return clone;
    }

    public void CopyFrom(FtpProxySettings copyOrigin) {
        this.SetProxyEnabled(copyOrigin.GetProxyEnabled());
        this.SetUseSsl(copyOrigin.GetUseSsl());
        this.SetKeepAlive(copyOrigin.GetKeepAlive());
        this.SetProxyEnabled(copyOrigin.GetProxyEnabled());
        this.SetProxyRealm(copyOrigin.GetProxyRealm());
        this.SetProxyScript(copyOrigin.GetProxyScript());
        this.SetProxyHost(copyOrigin.GetProxyHost());
        this.SetProxyUser(copyOrigin.GetProxyUser());
        this.SetProxyPassword(copyOrigin.GetProxyPassword());
        this.SetProxyPort(copyOrigin.GetProxyPort());
        this.SetProxyType(copyOrigin.GetProxyType());
        this.SetTimeoutSeconds(copyOrigin.GetTimeoutSeconds());
    }
}
#endregion

#region FtpCloudSupportUIProvider
[Export(typeof(IFtpCloudSupportUIService))]
internal sealed class FtpCloudSupportUIProvider : IFtpCloudSupportUIService {
    public FtpCloudSupportUIProvider() {
    }

    public object CloudImage {
        get {
            return ImageResources.GetCloudImage();
        }
    }
}
#endregion

#region FtpCloudConnectionUIProvider
[Export(typeof(IFtpCloudConnectionUIService))]
internal sealed class FtpCloudConnectionUIProvider : IFtpCloudConnectionUIService {
    public FtpCloudConnectionUIProvider() {
    }

    public object CloudExplorerConnectionImage {
        get {
            return ImageResources.GetConnectionImage();
        }
    }

    public string CloudExplorerConnectionIconReference {
        get {
            return new Uri(typeof(FtpCloudConnectionUIProvider).Assembly.EscapedCodeBase).LocalPath + EncryptedStrings.Get(621652889);
        }
    }
}
#endregion
