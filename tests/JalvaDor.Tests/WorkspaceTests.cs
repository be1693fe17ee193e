using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security;
using JalvaDor.Contracts.Cloud.RecentConnection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Properties;
using JalvaDor.Contracts.Data.Protection;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Operations;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Protection;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.ProductInformation;
using JalvaDor.Contracts.Shell.MessageBox;
using JalvaDor.Contracts.Workspace;
using JalvaDor.Contracts.Workspace.Encryption;
using JalvaDor.Contracts.Workspace.Sync;
using JalvaDor.Contracts.Workspace.Sync.UI;
using JalvaDor.Contracts.Workspace.UI;
using JalvaDor.Core;
using Xunit;

namespace JalvaDor.Tests
{
    /// <summary>The workspace of connections (JalvaDor.Core), its password and sync, and stored secrets, on temporary folders.</summary>
    public sealed class WorkspaceTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "jalvador-ws-" + Guid.NewGuid().ToString("N"));
        readonly List<Session> sessions = new List<Session>();
        readonly string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public WorkspaceTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "synced"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config")); // the settings folder
        }

        public void Dispose()
        {
            foreach (var s in sessions) s.Chassis.Dispose();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            Directory.Delete(root, true);
        }

        static SecureString Secure(string text)
        {
            var s = new SecureString();
            foreach (var c in text) s.AppendChar(c);
            return s;
        }

        static string Plain(SecureString s) => s == null ? null : new NetworkCredential("", s).Password;

        /// <summary>One start of the program: composed as ChassisService composes it, with the UI parts answered by the test.</summary>
        sealed class Session
        {
            public readonly ChassisService Chassis = TestHost.Compose();
            public readonly IComponentCompositionService C;
            public readonly List<string> Log = new List<string>();
            public readonly Queue<string> Passwords = new Queue<string>(); // null: the user cancels the prompt
            public string NewPassword;
            public WorkspacePasswordProvidingCancelledResolution OnCancel;
            public WorkspaceSyncConflictResolution? Conflict;
            public MessageBoxResult Answer = MessageBoxResult.No;
            public readonly Guid SyncProviderID = Guid.NewGuid();

            public Session(string syncedFolder)
            {
                C = Chassis.ComponentCompositionService;
                C.RegisterComponent(Fake.Of<IShellService>(Ui));
                C.RegisterComponent(Fake.Of<IMessageBoxService>(Ui));
                C.RegisterComponent(Fake.Of<IWorkspaceUIService>(Ui));
                C.RegisterComponent(Fake.Of<IWorkspaceSyncUIService>(Ui));
                C.RegisterComponent(Fake.Of<IPasswordService>(Ui));
                C.RegisterComponent(Fake.Of<IOperationService>(Ui));
                C.RegisterComponent<ISynchronizedStorageProvider>(new SyncedFolder(SyncProviderID, syncedFolder));
            }

            public IWorkspaceManagementService Workspace => C.Resolve<IWorkspaceManagementService>();
            public IProjectService Projects => C.Resolve<IProjectService>();

            object Ui(string method, object[] args)
            {
                Log.Add(method);
                switch (method)
                {
                    case "Invoke": ((Action)args[0])(); return null;
                    case "Show": return Answer;
                    case "ShowWorkspacePasswordProvidingUI":
                        var password = Passwords.Dequeue();
                        ((WorkspacePasswordProvidingUIParameters)args[0]).Password = password == null ? null : Secure(password);
                        return password != null;
                    case "ShowWorkspacePasswordProvidingCancelledUI":
                        ((WorkspacePasswordProvidingCancelledUIParameters)args[0]).Resolution = OnCancel;
                        return null;
                    case "ShowCreateOrEditPasswordUI":
                        ((PasswordCreateParameters)args[0]).NewPassword = Secure(NewPassword);
                        return true;
                    case "ShowSyncOptionsUI":
                        ((WorkspaceSyncOptionsUIParameters)args[0]).SelectedProviderID = SyncProviderID;
                        return null;
                    case "ShowSyncConflictUI":
                        ((WorkspaceSyncConflictUIParameters)args[0]).Resolution = Conflict;
                        return null;
                    case "ShowOperationUI":
                        var operation = (OperationParameters<object>)args[0];
                        var result = operation.Worker();
                        operation.StoppedCallback?.Invoke(new OperationStopEventArgs<object>(result));
                        return null;
                    default: return null;
                }
            }

            public IProject AddConnection(string name, string connectionString)
            {
                var solution = Workspace.Solution;
                var project = Projects.CreateProject(solution.RootFolder);
                project.Name = name;
                project.SetProperty("ConnectionString", connectionString);
                solution.RootFolder.Items.Add(project);
                return project;
            }
        }

        Session Start()
        {
            var session = new Session(Path.Combine(root, "synced"));
            sessions.Add(session);
            return session;
        }

        static string[] Names(ISolution solution) => solution.RootFolder.DescendantItems.Select(i => i.Name).OrderBy(n => n).ToArray();

        [Fact]
        public void SavedWithPasswordLoadsBackAfterAWrongPasswordIsRefused()
        {
            var first = Start();
            first.Workspace.Initialize();
            first.AddConnection("Photos", "Host=s3.example;Secret=one");
            first.AddConnection("Backup", "Host=ftp.example;Secret=two");
            first.NewPassword = "correct horse";
            first.C.Resolve<IWorkspaceEncryptionConfigurationService>().ShowConfigurationUI(new WorkspaceEncryptionConfigurationParameters());
            first.Workspace.Save(new WorkspaceSaveParameters());
            var file = first.Workspace.Solution.FilePath;
            Assert.StartsWith(root, file);
            Assert.DoesNotContain("Photos", File.ReadAllText(file));

            var second = Start();
            second.Passwords.Enqueue("wrong");
            second.Passwords.Enqueue("correct horse");
            second.Workspace.Initialize();

            var solution = second.Workspace.Solution;
            Assert.Equal(new[] { "Backup", "Photos" }, Names(solution));
            Assert.Equal("Host=s3.example;Secret=one", ((IProject)solution.RootFolder.Items.First(i => i.Name == "Photos")).GetProperty("ConnectionString"));
            Assert.True(solution.HasPassword);
            Assert.Equal(2, second.Log.Count(m => m == "ShowWorkspacePasswordProvidingUI"));
            Assert.Single(second.Log, m => m == "Show"); // "the password is not correct"
        }

        [Fact]
        public void LegacyConnectionListIsMigratedAtFirstStart()
        {
            var session = Start();
            var settings = session.C.Resolve<JalvaDor.Contracts.Shell.ResourceLocation.IShellResourceLocationService>().SettingsDirectoryPath;
            File.WriteAllText(Path.Combine(settings, "Connections.xml"),
                "<ConnectionsStorage xmlns=\"\"><Connections>" +
                "<Connection><ConnectionString>Provider=JalvaDor.Ftp.Project;Host=ftp.example;Password=pw</ConnectionString><DisplayName>Old FTP</DisplayName><Id>x</Id><Priority>2</Priority></Connection>" +
                "<Connection><ConnectionString>no settings</ConnectionString><DisplayName>Broken</DisplayName><Id>y</Id><Priority>1</Priority></Connection>" +
                "</Connections></ConnectionsStorage>");

            session.Workspace.Initialize();

            var project = (IProject)session.Workspace.Solution.RootFolder.Items.Single();
            Assert.Equal("Old FTP", project.Name);
            Assert.Equal("JalvaDor.Ftp.Project", project.GetProperty("JalvaDor.ProjectType"));
            Assert.Equal("Host=ftp.example;Password=pw", project.GetProperty("ConnectionString"));
            Assert.DoesNotContain("Host=ftp", File.ReadAllText(session.Workspace.Solution.FilePath)); // kept protected on disk
            Assert.False(File.Exists(Path.Combine(settings, "Connections.xml")));
        }

        [Fact]
        public void LegacyConnectionListIsKeptWhenItCannotBeMigrated()
        {
            var session = Start();
            var settings = session.C.Resolve<JalvaDor.Contracts.Shell.ResourceLocation.IShellResourceLocationService>().SettingsDirectoryPath;
            var legacy = Path.Combine(settings, "Connections.xml");
            File.WriteAllText(legacy,
                "<ConnectionsStorage xmlns=\"\"><Connections>" +
                "<Connection><ConnectionString>Provider=JalvaDor.Ftp.Project;Host=ftp.example;Password=pw</ConnectionString><DisplayName>Old FTP</DisplayName><Id>x</Id><Priority>1</Priority></Connection>" +
                "</Connections></ConnectionsStorage>");
            Directory.CreateDirectory(Path.Combine(settings, "Workspace.jdws")); // the new workspace file cannot be written

            session.Workspace.Initialize();

            Assert.True(File.Exists(legacy));
        }

        [Fact]
        public void CancelledPasswordAtStartShutsDownAndKeepsTheFile()
        {
            var first = Start();
            first.Workspace.Initialize();
            first.AddConnection("Photos", "Host=s3.example");
            first.NewPassword = "secret";
            first.C.Resolve<IWorkspaceEncryptionConfigurationService>().ShowConfigurationUI(new WorkspaceEncryptionConfigurationParameters());
            first.Workspace.Save(new WorkspaceSaveParameters());
            var file = first.Workspace.Solution.FilePath;
            var saved = File.ReadAllText(file);

            var second = Start();
            second.Passwords.Enqueue(null);
            second.OnCancel = WorkspacePasswordProvidingCancelledResolution.Cancel;
            second.Workspace.Initialize();

            Assert.Contains("Shutdown", second.Log);
            Assert.Empty(second.Workspace.Solution.RootFolder.Items);
            Assert.Equal(saved, File.ReadAllText(file));
        }

        /// <summary>Another PC wrote the synced copy, with one connection, "Remote".</summary>
        string WriteRemoteCopy()
        {
            var other = Start().Projects;
            var remote = other.CreateSolution();
            var project = other.CreateProject(remote.RootFolder);
            project.Name = "Remote";
            remote.RootFolder.Items.Add(project);
            var syncedFile = Path.Combine(root, "synced", "Workspace.jdws");
            other.SaveSolution(remote, syncedFile, false);
            return syncedFile;
        }

        [Fact]
        public void SyncConflictIsResolvedByMerging()
        {
            var syncedFile = WriteRemoteCopy();

            var local = Start();
            local.Workspace.Initialize();
            local.AddConnection("Local", "Host=local");
            local.Workspace.Save(new WorkspaceSaveParameters());
            local.Conflict = WorkspaceSyncConflictResolution.Merge;
            local.C.Resolve<IWorkspaceSyncConfigurationService>().ShowConfigurationUI(new WorkspaceSyncConfigurationParameters());

            Assert.Single(local.Log, m => m == "ShowSyncConflictUI");
            Assert.Equal(new[] { "Local", "Remote" }, Names(local.Workspace.Solution));
            Assert.Equal(new[] { "Local", "Remote" }, Names(local.Projects.LoadSolution(syncedFile)));
            Assert.Equal(new[] { "Local", "Remote" }, Names(local.Projects.LoadSolution(local.Workspace.Solution.FilePath)));
        }

        [Fact]
        public void SyncConflictKeepsTheLocalCopy()
        {
            var syncedFile = WriteRemoteCopy();

            var local = Start();
            local.Workspace.Initialize();
            local.AddConnection("Local", "Host=local");
            local.Conflict = WorkspaceSyncConflictResolution.UseLocal;
            local.C.Resolve<IWorkspaceSyncConfigurationService>().ShowConfigurationUI(new WorkspaceSyncConfigurationParameters());

            Assert.Equal(new[] { "Local" }, Names(local.Workspace.Solution));
            var synced = local.Projects.LoadSolution(syncedFile);
            Assert.Equal(new[] { "Local" }, Names(synced));
            Assert.Equal("Host=local", ((IProject)synced.RootFolder.Items[0]).GetProperty("ConnectionString"));
            Assert.DoesNotContain("Host=local", File.ReadAllText(syncedFile)); // secrets stay protected in the synced copy
        }

        [Fact]
        public void SyncTurnedOffAfterARestartStopsUploading()
        {
            var first = Start();
            first.Workspace.Initialize();
            first.AddConnection("Local", "Host=local");
            first.C.Resolve<IWorkspaceSyncConfigurationService>().ShowConfigurationUI(new WorkspaceSyncConfigurationParameters());

            var second = Start();
            second.Workspace.Initialize();
            second.Answer = MessageBoxResult.Yes; // "stop syncing?"
            second.C.Resolve<IWorkspaceSyncConfigurationService>().ShowConfigurationUI(new WorkspaceSyncConfigurationParameters { CancelSynchronization = true });
            second.AddConnection("After", "Host=after");
            second.Workspace.Save(new WorkspaceSaveParameters());

            Assert.Equal(new[] { "Local" }, Names(second.Projects.LoadSolution(Path.Combine(root, "synced", "Workspace.jdws"))));
        }

        [Fact]
        public void SecretIsStoredEncryptedAndReadBack()
        {
            var first = Start();
            Assert.True(first.C.Resolve<IPasswordManagerService>().SetPassword("ftp://backup", Secure("p@ss w0rd")));
            Assert.Null(first.C.Resolve<IPasswordManagerService>().GetPassword("ftp://other"));

            var second = Start();
            Assert.Equal("p@ss w0rd", Plain(second.C.Resolve<IPasswordManagerService>().GetPassword("ftp://backup")));
            var stored = Directory.GetFiles(Path.Combine(root, "config"), "Passwords.plist", SearchOption.AllDirectories).Single();
            Assert.DoesNotContain("p@ss", File.ReadAllText(stored));

            Assert.True(second.C.Resolve<IPasswordManagerService>().SetPassword("ftp://backup", null));
            Assert.Null(Start().C.Resolve<IPasswordManagerService>().GetPassword("ftp://backup"));
        }

        [Fact]
        public void PortableProtectionRoundTripsAndRejectsForeignText()
        {
            var protection = Start().C.Resolve<IDataProtectionService>();
            var text = protection.Protect("shared secret", DataProtectionScope.Application);
            Assert.DoesNotContain("shared", text);
            Assert.Equal("shared secret", protection.Unprotect(text));
            Assert.ThrowsAny<Exception>(() => protection.Unprotect("XYZ:" + text.Substring(4)));
            Assert.ThrowsAny<Exception>(() => protection.Unprotect(text.Substring(0, 4) + Convert.ToBase64String(new byte[40])));
        }

        [Fact]
        public void PasswordStrengthIsRated()
        {
            var service = Start().C.Resolve<IPasswordStrengthMeasurementService>();
            var parameters = new PasswordStrengthMeasurementParameters { MinPasswordLength = 6 };
            Assert.Equal(PasswordStrength.Illegal, service.Measure(Secure("abc"), parameters));
            Assert.True(service.Measure(Secure("Tr0ub4dor&3-Staple!"), parameters) > service.Measure(Secure("abcdefgh"), parameters));
        }

        [Fact]
        public void RecentConnectionsKeepTheNewestWithinTheLimit()
        {
            var recent = Start().C.Resolve<IRecentConnectionsService>();
            recent.MaxCount = 2;
            foreach (var id in new[] { "a", "b", "a", "c" })
                recent.AddConnection(new RecentConnectionDescriptor(id, "files"));

            var again = Start().C.Resolve<IRecentConnectionsService>();
            Assert.Equal(2, again.MaxCount);
            Assert.Equal(new[] { "c", "a" }, again.GetConnections().Select(d => d.ConnectionID));
        }

        [Fact]
        public void PasswordIsChangedThenRemoved()
        {
            var first = Start();
            first.Workspace.Initialize();
            first.AddConnection("Photos", "Host=s3.example");
            foreach (var password in new[] { "old", "new" })
            {
                first.NewPassword = password;
                first.C.Resolve<IWorkspaceEncryptionConfigurationService>().ShowConfigurationUI(new WorkspaceEncryptionConfigurationParameters());
                first.Workspace.Save(new WorkspaceSaveParameters());
            }

            var second = Start();
            second.Passwords.Enqueue("old");
            second.Passwords.Enqueue("new");
            second.Workspace.Initialize();
            Assert.Equal(new[] { "Photos" }, Names(second.Workspace.Solution));
            Assert.Equal(2, second.Log.Count(m => m == "ShowWorkspacePasswordProvidingUI"));

            second.Answer = MessageBoxResult.Yes; // "remove the password?"
            second.C.Resolve<IWorkspaceEncryptionConfigurationService>().ShowConfigurationUI(new WorkspaceEncryptionConfigurationParameters { TurnOffEncryption = true });
            second.Workspace.Save(new WorkspaceSaveParameters());

            var third = Start();
            third.Workspace.Initialize();
            Assert.Equal(new[] { "Photos" }, Names(third.Workspace.Solution));
            Assert.False(third.Workspace.Solution.HasPassword);
            Assert.DoesNotContain("ShowWorkspacePasswordProvidingUI", third.Log);
        }

        [Fact]
        public void RecentFoldersAreKeptPerConnection()
        {
            var session = Start();
            session.Workspace.Initialize();
            string Disk(string name) { var p = session.AddConnection(name, ""); p.SetProperty("CloudProviderID", "Local"); return p.ID.ToString(); }
            var a = Disk("Disk A");
            var b = Disk("Disk B");
            var recent = session.C.Resolve<IFileSystemRecentLocationsService>();
            foreach (var n in new[] { "1", "2", "3", "4", "5", "6", "2" })
                recent.RegisterLocation(a, null, Path.Combine(root, n));
            recent.RegisterLocation(a, null, ""); // the computer itself is not kept
            recent.RegisterLocation(b, null, root);

            var again = Start().C.Resolve<IFileSystemRecentLocationsService>();
            Assert.Equal(new[] { "2", "6", "5", "4", "3" }.Select(n => Path.Combine(root, n)), again.GetLocations(a, null));
            Assert.Equal(new[] { root }, again.GetLocations(b, null));
        }

        [Fact]
        public void ProductInformationReachesTheAboutBox()
        {
            var info = Start().C.Resolve<IProductInformationService>();
            Assert.Equal("JalvaDor", info.Name);
            Assert.Equal(typeof(ChassisService).Assembly.GetName().Version, info.Version);
            Assert.Equal("3.0", info.InformationalVersion);
            Assert.Contains(info.Company, info.Copyright);
            Assert.True(Uri.IsWellFormedUriString(info.HomeUrl, UriKind.Absolute) && Uri.IsWellFormedUriString(info.SupportUrl, UriKind.Absolute)); // the About box links
        }

        /// <summary>A synced folder (as a cloud drive's folder would be).</summary>
        sealed class SyncedFolder : ILocalSynchronizedStorage, IReadOnlyProperties
        {
            readonly string path;
            public SyncedFolder(Guid id, string path) { ID = id; this.path = path; }
            public Guid ID { get; }
            public bool IsAvailable() => true;
            public IReadOnlyProperties Metadata => this;
            public object this[string propertyName] => propertyName == SynchronizedStorageProviderMetadataKeys.DisplayNameKey ? "Test drive" : null;
            public string GetAppDataPath() => path;
        }

        /// <summary>Answers every call of a UI contract through one handler (method name, arguments).</summary>
        internal sealed class Fake : RealProxy
        {
            readonly Func<string, object[], object> handler;
            Fake(Type type, Func<string, object[], object> handler) : base(type) { this.handler = handler; }

            public static T Of<T>(Func<string, object[], object> handler) => (T)new Fake(typeof(T), handler).GetTransparentProxy();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var result = handler(call.MethodName, call.Args);
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                if (result == null && type.IsValueType && type != typeof(void)) result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
