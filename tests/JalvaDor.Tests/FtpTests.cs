using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Core;
using JalvaDor.Ftp.Contracts;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.FileSystem;
using JalvaDor.Ftp.Contracts.UI;
using Rebex.Net;
using Xunit;

namespace JalvaDor.Tests
{
    /// <summary>vsftpd (FTP and explicit FTPS, one instance) and OpenSSH's sshd (SFTP, keyboard-interactive sign-in
    /// through PAM) on 127.0.0.1, on free ports, with a temporary config, certificate and host key; the test user
    /// jdftp (tests/setup/ftp.sh) gets a fresh password. FtpRoot is the FTP root ("/") and an absolute SFTP path.</summary>
    public sealed class FtpServers : IDisposable
    {
        public const string User = "jdftp";
        public readonly string Password = "Pw" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "jd-ftp-" + Guid.NewGuid().ToString("N"));
        public readonly string FtpRoot;
        public readonly int FtpPort = TestHost.FreePort(), SftpPort = TestHost.FreePort();
        readonly List<Process> servers = new List<Process>();

        public FtpServers()
        {
            FtpRoot = Directory.CreateDirectory(Path.Combine(Dir, "root")).FullName;
            Shell($"mkdir -p /run/sshd /var/run/vsftpd/empty; id {User} >/dev/null 2>&1 || useradd -m -s /bin/bash {User}; echo '{User}:{Password}' | chpasswd; chown {User} '{FtpRoot}'; " +
                  $"openssl req -x509 -newkey rsa:2048 -nodes -keyout '{Dir}/key.pem' -out '{Dir}/cert.pem' -days 2 -subj /CN=localhost 2>/dev/null; ssh-keygen -q -t ed25519 -N '' -f '{Dir}/hostkey'");
            File.WriteAllText(Path.Combine(Dir, "vsftpd.conf"), string.Join("\n",
                "listen=YES", "listen_ipv6=NO", "listen_address=127.0.0.1", $"listen_port={FtpPort}", "background=NO",
                "anonymous_enable=NO", "local_enable=YES", "write_enable=YES", "local_umask=022", $"local_root={FtpRoot}",
                "chroot_local_user=YES", "allow_writeable_chroot=YES", "pasv_enable=YES", "pasv_address=127.0.0.1",
                "port_enable=YES", "connect_from_port_20=NO", "seccomp_sandbox=NO", "isolate=NO", "isolate_network=NO",
                "secure_chroot_dir=/var/run/vsftpd/empty", "pam_service_name=vsftpd", "xferlog_enable=NO",
                "ssl_enable=YES", $"rsa_cert_file={Dir}/cert.pem", $"rsa_private_key_file={Dir}/key.pem",
                "force_local_logins_ssl=NO", "force_local_data_ssl=NO", "require_ssl_reuse=NO", "ssl_ciphers=HIGH", ""));
            File.WriteAllText(Path.Combine(Dir, "sshd_config"), string.Join("\n",
                $"Port {SftpPort}", "ListenAddress 127.0.0.1", $"HostKey {Dir}/hostkey", $"PidFile {Dir}/sshd.pid",
                "UsePAM yes", "PasswordAuthentication no", "KbdInteractiveAuthentication yes", "PubkeyAuthentication no",
                "PermitRootLogin no", "StrictModes no", $"AllowUsers {User}", "Subsystem sftp internal-sftp", ""));
            Start("/usr/sbin/vsftpd", $"{Dir}/vsftpd.conf", FtpPort);
            Start("/usr/sbin/sshd", $"-D -e -f {Dir}/sshd_config", SftpPort);
        }

        public static void Shell(string command)
        {
            using (var p = Process.Start(new ProcessStartInfo("/bin/bash", "-c \"" + command.Replace("\"", "\\\"") + "\"") { UseShellExecute = false }))
                Assert.True(p.WaitForExit(60000) && p.ExitCode == 0, "failed: " + command);
        }

        /// <summary>Files the test writes on the server side belong to the FTP user, as the server's own do.</summary>
        public void Chown() => Shell($"chown -R {User} '{FtpRoot}'");

        void Start(string file, string arguments, int port)
        {
            servers.Add(Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true }));
            TestHost.WaitForPort(port);
        }

        public void Dispose()
        {
            foreach (var p in servers)
            {
                try { if (!p.HasExited) p.Kill(); p.WaitForExit(5000); } catch (InvalidOperationException) { }
            }
            Shell($"rm -rf '{Dir}'");
        }
    }

    // FTP, FTPS and SFTP connections through the services as ChassisService composes them; the security UI (certificate
    // warning, SSH prompts) is answered by the test.
    public sealed class FtpTests : IClassFixture<FtpServers>, IDisposable
    {
        readonly FtpServers s;
        readonly ChassisService chassis = TestHost.Compose();
        readonly IComponentCompositionService c;
        readonly SecurityUI ui = new SecurityUI();
        readonly string local;

        public FtpTests(FtpServers servers)
        {
            s = servers;
            c = chassis.ComponentCompositionService;
            c.RegisterComponent<IFtpSecurityUIService>(ui);
            local = Directory.CreateDirectory(Path.Combine(s.Dir, "local-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public void Dispose() => chassis.Dispose();

        sealed class SecurityUI : IFtpSecurityUIService
        {
            public bool AcceptCertificate;
            public FtpSslVerifierUIArgs Certificate;
            public readonly Queue<string> Answers = new Queue<string>(); // null: the user cancels
            public readonly List<string> Prompts = new List<string>();

            public void ShowFtpSslVerifierUI(FtpSslVerifierUIArgs args)
            {
                Certificate = args;
                args.Accepted = AcceptCertificate;
            }

            public void ShowFtpSslRequestHandlerUI(FtpRequestHandlerUIArgs args) => args.Accepted = false;

            public void ShowSftpAuthRequestUI(SshAuthenticationRequestEventArgs args)
            {
                foreach (var item in args.Items)
                {
                    Prompts.Add(item.Prompt);
                    var answer = Answers.Dequeue();
                    if (answer == null) { args.Cancel = true; return; }
                    item.Response = answer;
                }
            }
        }

        IProject Connection(bool sftp = false, SslMode ssl = SslMode.None, string password = null)
        {
            var p = c.NewProject();
            p.SetFtpProjectType();
            p.SetIsSftp(sftp);
            p.SetHost("127.0.0.1");
            p.SetPort(sftp ? s.SftpPort : s.FtpPort);
            p.SetLogin(FtpServers.User);
            p.SetPassword(password ?? s.Password);
            p.SetSslMode(ssl);
            p.SetTimeout(10000);
            return p;
        }

        IFileSystemProvider Provider(IProject project) => c.Resolve<IFileSystemProviderService>().GetProvider(project, null);

        void Test(IProject project) => c.Resolve<IFtpConnectionService>().Test(project);

        string Server(string relative) => Path.Combine(s.FtpRoot, relative);

        static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        IFileBulkOperationsService Bulk => c.Resolve<IFileBulkOperationsService>();

        FileBulkOperationControllerStopEventArgs Run(IFileBulkOperationPreparationAgent builder) => Bulk.RunToCompletion(builder);

        IFileBulkOperationPreparationAgent CopyOrMove(UniformBulkOperationType type, IProject from, string fromBase, IProject to, string toBase, params string[] sources) =>
            Bulk.GetDefaultUniformCopyOrMoveFileListBuilder(new UniformBulkCopyOrMoveParameters
            {
                OperationType = type,
                SourceProject = from,
                TargetProject = to,
                SourceFilesNodeIDsHint = sources,
                SourceBaseContainerNodeID = fromBase,
                TargetBaseContainerNodeID = toBase,
                ValidateSourceItemsBaseContainer = true
            });

        IProject Local => c.Resolve<ILocalFileSystemService>().GetProvider().Project;

        // The connection's data as the edit window sets it; a wrong password fails the test, the edit takes effect
        // (a new provider for the changed connection), active mode works as passive does.
        [Fact]
        public void ConnectionIsTestedAndItsEditTakesEffect()
        {
            var project = Connection(password: "wrong");
            Assert.ThrowsAny<Exception>(() => Test(project));
            var before = Provider(project);

            project.SetPassword(s.Password);
            Test(project);
            Assert.NotSame(before, Provider(project));

            project.SetIsPassive(false);
            Assert.False(project.GetIsPassive());
            Write(Server("active.txt"), "a");
            Assert.Contains(Provider(project).GetChildNodes(Provider(project).RootNodeID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name), n => n.Name == "active.txt");
        }

        [Fact]
        public void BrowseListsFoldersAndFilesWithTheirIDs()
        {
            Write(Server("browse/docs/a.txt"), "hello");
            Write(Server("browse/b.bin"), "12345678");
            s.Chown();
            var provider = Provider(Connection());

            var browse = provider.GetChildNodes(provider.RootNodeID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).Single(n => n.Name == "browse");
            Assert.Equal(FileSystemNodeType.Container, browse.NodeType);
            var children = provider.GetChildNodes(browse.ID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).OrderBy(n => n.Name).ToList();
            Assert.Equal(new[] { "b.bin", "docs" }, children.Select(n => n.Name));
            Assert.Equal(8, children[0].Size);
            Assert.Equal(FileSystemNodeType.File, children[0].NodeType);

            // the IDs lead back to their parents and to the node again
            Assert.Equal(provider.GetNodeIDComparisonKey(browse.ID), provider.GetNodeIDComparisonKey(provider.GetParentNodeID(children[0].ID)));
            Assert.Equal(provider.RootNodeID, provider.GetParentNodeID(browse.ID));
            Assert.Equal(8, provider.GetNodeByID(provider.GetNodeIDFromPath("/browse/b.bin", FileSystemNodeType.File), FileSystemNodeProperties.Size).Size);
            Assert.True(provider.DoesNodeExist(children[1].ID));
            Assert.False(provider.DoesNodeExist(provider.GetNodeIDFromPath("/browse/none", FileSystemNodeType.File)));

            // "." and ".." steps are resolved in place
            Assert.Equal("/browse/docs", provider.NormalizePath("/browse/x/../docs"));
            Assert.Equal("/browse/docs/", provider.NormalizePath("/browse/docs/./"));
        }

        [Fact]
        public void UploadAndDownloadFolderTreesThroughFileOperations()
        {
            Write(Path.Combine(local, "up", "x.txt"), "x");
            Write(Path.Combine(local, "up", "sub", "y.txt"), "y");
            var ftp = Connection();
            var provider = Provider(ftp);

            Run(CopyOrMove(UniformBulkOperationType.Copy, Local, local, ftp, provider.RootNodeID, Path.Combine(local, "up")));
            Assert.Equal("x", File.ReadAllText(Server("up/x.txt")));
            Assert.Equal("y", File.ReadAllText(Server("up/sub/y.txt")));

            var back = Directory.CreateDirectory(Path.Combine(local, "back")).FullName;
            Run(CopyOrMove(UniformBulkOperationType.Copy, ftp, provider.RootNodeID, Local, back, provider.GetNodeIDFromPath("/up", FileSystemNodeType.Container)));
            Assert.Equal("x", File.ReadAllText(Path.Combine(back, "up", "x.txt")));
            Assert.Equal("y", File.ReadAllText(Path.Combine(back, "up", "sub", "y.txt")));
        }

        [Fact]
        public void MoveToAndFromTheLocalDisk()
        {
            Write(Path.Combine(local, "m.txt"), "moved");
            var ftp = Connection();
            var provider = Provider(ftp);

            Run(CopyOrMove(UniformBulkOperationType.Move, Local, local, ftp, provider.RootNodeID, Path.Combine(local, "m.txt")));
            Assert.False(File.Exists(Path.Combine(local, "m.txt")));
            Assert.Equal("moved", File.ReadAllText(Server("m.txt")));

            Run(CopyOrMove(UniformBulkOperationType.Move, ftp, provider.RootNodeID, Local, local, provider.GetNodeIDFromPath("/m.txt", FileSystemNodeType.File)));
            Assert.False(File.Exists(Server("m.txt")));
            Assert.Equal("moved", File.ReadAllText(Path.Combine(local, "m.txt")));
        }

        [Fact]
        public void DeleteRenameAndCreateDirectory()
        {
            Write(Server("del/inner/deep.txt"), "d");
            Write(Server("del/top.txt"), "t");
            Write(Server("ren/old.txt"), "r");
            s.Chown();
            var ftp = Connection();
            var provider = Provider(ftp);
            Func<string, FileSystemNodeType, string> id = (p, t) => provider.GetNodeIDFromPath(p, t);

            Run(Bulk.GetDeletionFileListBuilder(new DeletionFileListBuilderParameters { Project = ftp, FilesNodeIDs = new[] { id("/del", FileSystemNodeType.Container) } }));
            Assert.False(Directory.Exists(Server("del")));

            Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = ftp, SourceFileNodeID = id("/ren/old.txt", FileSystemNodeType.File), TargetFileNodeID = id("/ren/new.txt", FileSystemNodeType.File) }));
            Assert.Equal("r", File.ReadAllText(Server("ren/new.txt")));
            Assert.False(File.Exists(Server("ren/old.txt")));

            Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = ftp, ParentFileNodeID = id("/ren", FileSystemNodeType.Container), DirectoryFileNodeID = id("/ren/made", FileSystemNodeType.Container) }));
            Assert.True(Directory.Exists(Server("ren/made")));

            // a file that is already gone is no error (550 is taken as "deleted")
            ((IFtpFileSystemProvider)provider).Delete(id("/ren/gone.txt", FileSystemNodeType.File));

            // a failed rename (its source is gone) leaves the existing target alone
            Write(Server("ren/keep.txt"), "k");
            s.Chown();
            var agent = c.Resolve<IFileOperationsService>().GetFileOperationAgent(new FileOperationParameters
            {
                OperationType = FileOperationType.Move,
                SourceLocation = new FileOperationLocation { Project = ftp, FileSystemNodeID = id("/ren/missing.txt", FileSystemNodeType.File) },
                TargetLocation = new FileOperationLocation { Project = ftp, FileSystemNodeID = id("/ren/keep.txt", FileSystemNodeType.File) }
            });
            var stopped = new TaskCompletionSource<FileOperationStopEventArgs>();
            agent.Stopped += (x, e) => stopped.TrySetResult(e);
            agent.Start();
            Assert.True(stopped.Task.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(FileOperationStopReason.Failure, stopped.Task.Result.Reason);
            Assert.Equal("k", File.ReadAllText(Server("ren/keep.txt")));
        }

        // What the user may do with a node follows the owner's permissions the server lists (read: open, write: rename);
        // names with a path in them are refused, a dotted file name is not.
        [Fact]
        public void RightsFollowTheListedPermissionsAndNamesAreChecked()
        {
            Write(Server("rights/ro.txt"), "r");
            Write(Server("rights/wo.txt"), "w");
            s.Chown();
            FtpServers.Shell($"chmod 444 '{Server("rights/ro.txt")}'; chmod 200 '{Server("rights/wo.txt")}'");
            var project = Connection();
            var provider = Provider(project);
            var context = c.Resolve<IFileSystemContextInfoProviderService>().GetProvider(project, null);
            var nodes = provider.GetChildNodes(provider.GetNodeIDFromPath("/rights", FileSystemNodeType.Container), FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).ToDictionary(n => n.Name, n => n.ID);

            Assert.True(context.CanReadFrom(nodes["ro.txt"]));
            Assert.False(context.CanRename(nodes["ro.txt"]));
            Assert.False(context.CanReadFrom(nodes["wo.txt"]));
            Assert.True(context.CanRename(nodes["wo.txt"]));
            Assert.True(context.CanCreateChildDirectory(provider.RootNodeID));

            Assert.Null(context.ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters { NodeName = "report.final.txt" }));
            Assert.NotNull(context.ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters { NodeName = "a/b" }));
            Assert.NotNull(context.ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters { NodeName = " . " }));
        }

        // The pool hands the same session out again once it is given back; one that has dropped is connected again.
        [Fact]
        public void PoolReusesASessionAndReplacesADroppedOne()
        {
            var provider = (IFtpFileSystemProvider)Provider(Connection());
            var first = provider.AquireClient();
            provider.RevokeClient(first);
            var again = provider.AquireClient();
            Assert.Same(first, again);

            again.Disconnect();
            Assert.False(again.IsConnected);
            provider.RevokeClient(again);
            Assert.NotNull(provider.GetChildNodes(provider.RootNodeID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).ToList());
            var third = provider.AquireClient();
            Assert.Same(first, third);
            Assert.True(third.IsConnected);
            provider.RevokeClient(third);
        }

        // The self-signed certificate goes to the security UI: accepted, the connection works; refused, it fails.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FtpsCertificateIsAcceptedOrRefusedByTheUser(bool accept)
        {
            ui.AcceptCertificate = accept;
            var project = Connection(ssl: SslMode.Explicit);
            if (accept)
                Test(project);
            else
                Assert.ThrowsAny<Exception>(() => Test(project));
            Assert.Equal("127.0.0.1", ui.Certificate.Hostname);
            Assert.Contains("CN=localhost", ui.Certificate.Subject);
        }

        // FTPS uploads too: vsftpd takes a TLS data connection's file only when its TLS session is ended (close_notify).
        [Fact]
        public void FtpsUploadsAFolder()
        {
            ui.AcceptCertificate = true;
            Write(Path.Combine(local, "tls", "z.txt"), "z");
            var ftps = Connection(ssl: SslMode.Explicit);

            Run(CopyOrMove(UniformBulkOperationType.Copy, Local, local, ftps, Provider(ftps).RootNodeID, Path.Combine(local, "tls")));
            Assert.Equal("z", File.ReadAllText(Server("tls/z.txt")));
        }

        // The password is given to the server's prompt; without one the prompt goes to the user, who answers or cancels.
        [Fact]
        public void SftpSignsInWithThePasswordOrThroughThePrompt()
        {
            Write(Server("s/f.txt"), "sftp");
            s.Chown();
            var withPassword = Connection(sftp: true);
            var provider = Provider(withPassword);
            var dir = provider.GetNodeIDFromPath(Server("s"), FileSystemNodeType.Container);
            var file = provider.GetChildNodes(dir, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).Single();
            Assert.Equal("f.txt", file.Name);
            Assert.Empty(ui.Prompts);
            using (var stream = provider.OpenFileForReadingAsync(new FileReadingParameters { FileNodeID = file.ID }).Result)
                Assert.Equal("sftp", new StreamReader(stream).ReadToEnd());
            Write(Path.Combine(local, "up.txt"), "up");
            Run(CopyOrMove(UniformBulkOperationType.Copy, Local, local, withPassword, dir, Path.Combine(local, "up.txt")));
            Assert.Equal("up", File.ReadAllText(Server("s/up.txt")));

            ui.Answers.Enqueue(s.Password);
            Test(Connection(sftp: true, password: ""));
            Assert.Single(ui.Prompts);
            Assert.Contains("assword", ui.Prompts[0]);

            ui.Answers.Enqueue(null);
            var other = Connection(sftp: true, password: "");
            other.SetTimeout(9000); // other connection data: not the session signed in above, which the pool hands out again
            Assert.ThrowsAny<Exception>(() => Test(other));
            Assert.Equal(2, ui.Prompts.Count);
        }

        // The connection's node in the Cloud Explorer; its default command opens the file management UI with the FTP
        // server on the left; a new name renames the node, new connection data asks for the UI to be built again, and the
        // UI built again opens on the new data.
        [Fact]
        public void CloudExplorerNodeOpensTheFileManagementUI()
        {
            var log = new List<string>();
            IToolWindow window = null;
            var panels = new Dictionary<string, IFileSystemProvider>();
            Func<string, IFileManagementPanelUI> panel = side => WorkspaceTests.Fake.Of<IFileManagementPanelUI>((m, a) =>
                m == "get_FileSystemUI" ? WorkspaceTests.Fake.Of<IFileSystemUI>((m2, a2) => { if (m2 == "set_FileSystemProvider") panels[side] = (IFileSystemProvider)a2[0]; return null; }) : null);
            var ui = WorkspaceTests.Fake.Of<IFileManagementUI>((m, a) => m == "get_LeftPanel" ? panel("left") : m == "get_RightPanel" ? panel("right") : m == "get_UI" ? "the UI" : null);
            c.RegisterComponent(WorkspaceTests.Fake.Of<IFtpCloudConnectionUIService>((m, a) => m == "get_CloudExplorerConnectionImage" ? "image" : null));
            c.RegisterComponent(WorkspaceTests.Fake.Of<IFileManagementUIService>((m, a) => ui));
            c.RegisterComponent(WorkspaceTests.Fake.Of<ICloudExplorerService>((m, a) => { log.Add(m); return null; }));
            c.RegisterComponent(WorkspaceTests.Fake.Of<IToolWindowsService>((m, a) => { log.Add(m); if (m == "AddToolWindow") window = (IToolWindow)a[0]; return null; }));
            var project = Connection();
            project.Name = "My FTP";
            Write(Server("seen.txt"), "s");

            var provider = c.Resolve<ICloudUIProviderService>().GetCloudUIProvider(project);
            provider.AddUI(null);
            var nodes = provider.CloudExplorerNodeProvider;
            var node = nodes.GetNodeByID(nodes.ProviderNodeID);
            Assert.Equal(("My FTP", CloudExplorerNodeType.Connection), (node.Name, node.Type));
            Assert.Equal("image", node.Image);
            Assert.Empty(nodes.GetChildNodeIDs(nodes.ProviderNodeID));
            Assert.Contains("AddNodeProvider", log);

            node.MenuItems.ItemCommands.Single(i => i.IsDefault).Execute(new MenuItemCommandExecutedEventArgs());
            Assert.Equal("the UI", window.UI);
            Assert.Equal("My FTP", window.Header);
            Assert.Contains("MakeToolWindowVisible", log);
            var ftp = panels["left"];
            Assert.Contains(ftp.GetChildNodes(ftp.RootNodeID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name), n => n.Name == "seen.txt");
            Assert.Equal(c.Resolve<ILocalFileSystemService>().GetProvider(), panels["right"]);

            project.Name = "Renamed";
            provider.ApplyItemChanges(project, out bool reload);
            Assert.False(reload);
            Assert.Equal("Renamed", node.Name);
            project.SetPassword("wrong");
            provider.ApplyItemChanges(project, out reload);
            Assert.True(reload);

            provider.RemoveUI(); // the UI built again (RefreshProvider), then opened: on the new data
            provider.AddUI(null);
            nodes.ProviderNode.MenuItems.ItemCommands.Single(i => i.IsDefault).Execute(new MenuItemCommandExecutedEventArgs());
            Assert.NotSame(ftp, panels["left"]);
            Assert.ThrowsAny<Exception>(() => panels["left"].GetChildNodes(panels["left"].RootNodeID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name));
        }

        // Settings the code refuses before it signs in: SFTP on the FTP port, a proxy kind the client lacks.
        [Fact]
        public void RefusedSettings()
        {
            var sftpOn21 = Connection(sftp: true);
            sftpOn21.SetPort(21);
            Assert.Equal("Wrong port - 21 - is specified for SFTP.", Assert.ThrowsAny<Exception>(() => Test(sftpOn21)).Message);

            var siteProxy = Connection();
            siteProxy.SetProxyType(FtpProxyType.FtpSite);
            siteProxy.SetProxyHost("127.0.0.1");
            Assert.Equal("Incompatible HTTP proxy type.", Assert.ThrowsAny<Exception>(() => Test(siteProxy)).Message);
        }
    }
}
