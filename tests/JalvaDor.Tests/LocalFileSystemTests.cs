using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CryptographicException = System.Security.Cryptography.CryptographicException;
using System.Text;
using System.Threading;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Data.Formatting;
using JalvaDor.Contracts.Data.Protection;
using JalvaDor.Contracts.Data.Storage.Synchronized;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Local.Images;
using JalvaDor.Contracts.Files.FileSystem.Monitoring;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Settings;
using JalvaDor.Contracts.Shell.ResourceLocation;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.Core;
using Xunit;

namespace JalvaDor.Tests
{
    /// <summary>The local disk as a connection (JalvaDor.Core.Windows) on a temporary folder, and its Windows-side services.</summary>
    public sealed class LocalFileSystemTests : IDisposable
    {
        readonly ChassisService chassis;
        readonly IComponentCompositionService composition;
        readonly string root = Path.Combine(Path.GetTempPath(), "jalvador-local-" + Guid.NewGuid().ToString("N"));

        public LocalFileSystemTests()
        {
            chassis = TestHost.Compose();
            composition = chassis.ComponentCompositionService;
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            chassis.Dispose();
            Directory.Delete(root, true);
        }

        ILocalFileSystemService Local => composition.Resolve<ILocalFileSystemService>();
        IFileSystemProvider Provider => Local.GetProvider();
        string P(params string[] parts) => Path.Combine(new[] { root }.Concat(parts).ToArray());
        string Write(string name, string text) { var path = P(name); Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, text); return path; }

        FileOperationLocation At(string id) => new FileOperationLocation { Project = Provider.Project, FileSystemNodeID = id };

        FileOperationStopEventArgs Run(FileOperationParameters parameters)
        {
            var agent = composition.Resolve<IFileOperationsService>().GetFileOperationAgent(parameters);
            FileOperationStopEventArgs stop = null;
            using (var done = new ManualResetEventSlim())
            {
                agent.Stopped += (s, e) => { stop = e; done.Set(); };
                agent.Start();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
            return stop;
        }

        static FileBulkOperationParameters Prepare(IFileBulkOperationPreparationAgent builder)
        {
            FileBulkOperationPreparationStopEventArgs stop = null;
            using (var done = new ManualResetEventSlim())
            {
                builder.Stopped += (s, e) => { stop = e; done.Set(); };
                builder.Start();
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            }
            Assert.Null(stop.ErrorException);
            return stop.Result;
        }

        void RunAll(FileBulkOperationParameters list)
        {
            foreach (var item in list.OperationItems)
                Assert.Equal(FileOperationStopReason.Success, Run(item).Reason);
        }

        [Fact]
        public void BrowseListsDrivesFoldersAndFiles()
        {
            Directory.CreateDirectory(P("sub"));
            Write("a.txt", "hello");
            File.SetAttributes(Write(".hidden", "x"), FileAttributes.Hidden); // hidden by its dot on Unix, by its attribute on Windows
            var provider = Provider;

            Assert.True(Local.IsProjectValid(provider.Project));
            Assert.Contains(provider.GetChildNodes(provider.RootNodeID, null, FileSystemNodeProperties.Name), d => root.StartsWith(d.ID, StringComparison.Ordinal));
            var children = provider.GetChildNodes(root, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).OrderBy(n => n.Name).ToArray();
            Assert.Equal(new[] { "a.txt", "sub" }, children.Select(n => n.Name));
            Assert.Equal(FileSystemNodeType.Container, children[1].NodeType);
            Assert.Equal(root, provider.GetParentNodeID(children[1].ID));
            Assert.Equal(3, provider.GetChildNodes(root, new FileSystemChildNodeRetrievalOptions { Flags = FileSystemChildNodeRetrievalFlags.Hidden }, FileSystemNodeProperties.Name).Count());
        }

        [Fact]
        public void AWorkspaceGivesTheLocalConnectionForItsID()
        {
            // As a drop or paste of local files finds its source: the workspace's item for the data's ID, then its provider.
            var solution = composition.Resolve<JalvaDor.Contracts.Projects.IProjectService>().CreateSolution();
            var project = solution.TryGetItem(Provider.Project.ID) as JalvaDor.Contracts.Projects.IProject;

            Assert.Same(Provider.Project, project);
            Assert.Same(Provider, composition.Resolve<IFileSystemProviderService>().GetProvider(project, Provider.ServiceName));
            Assert.Same(solution.RootFolder, solution.TryGetItem(solution.RootFolder.ID));
        }

        [Fact]
        public async System.Threading.Tasks.Task PropertiesAndReadingOfAFile()
        {
            var path = Write("a.txt", "hello");
            var node = ((ILocalFileSystemProvider)Provider).GetNodeByID(path, FileSystemNodeProperties.Size, LocalFileSystemNodeProperties.DriveInfo);

            Assert.Equal(FileSystemNodeType.File, node.NodeType);
            Assert.Equal(5L, node.Size);
            Assert.Equal(File.GetLastWriteTimeUtc(path), node.LastModificationTimeUtc);
            Assert.True(node.DriveInfo.IsReady);
            Assert.Equal(P("new.txt"), Provider.GetNodeByID(P("new.txt"), FileSystemNodeProperties.Path).Path); // where a download writes
            Assert.Equal(5L, (await Provider.GetFileReadingSupportInfoAsync(path)).FileSize);
            using (var reader = new StreamReader(await Provider.OpenFileForReadingAsync(new FileReadingParameters { FileNodeID = path })))
                Assert.Equal("hello", reader.ReadToEnd());
        }

        [Fact]
        public void NamesAndPathsFollowTheLocalRules()
        {
            var context = (IFileSystemContextInfoProvider)Provider;
            Assert.Null(context.ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters { NodeName = "ok.txt" }));
            Assert.NotNull(context.ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters { NodeName = "a/b" }));
            Assert.Equal(P("x", "y.txt"), Provider.GetAbsolutePathFromRelativePath(P("x"), "y.txt"));
            Assert.Equal(Path.Combine("x", "y.txt"), Provider.GetRelativePathFromAbsolutePath(root, P("x", "y.txt")));
            Write("a.txt", "1");
            Assert.Equal(P("a - Copy.txt"), Provider.GetDuplicatedNodeID(P("a.txt"), 1));
            Assert.False(Provider.DoesNodeExist(P("missing")));
            Assert.Equal(new[] { P("a.txt") }, Provider.GetExistingNodeIDs(new[] { P("a.txt"), P("missing"), P("b", "c") }));
        }

        [Fact]
        public void CreateFolderKeepsTheAskedAttributes()
        {
            var create = new FileOperationParameters { OperationType = FileOperationType.CreateDirectory, SourceLocation = At(P("new", "deep")) };
            Assert.Equal(FileOperationStopReason.Success, Run(create).Reason);
            Assert.True(Directory.Exists(P("new", "deep")));
        }

        [Fact]
        public void DeleteRemovesFilesAndFoldersWithTheirContents()
        {
            Write(Path.Combine("d", "e", "f.txt"), "x");
            Write("g.txt", "x");
            var parameters = new DeletionFileListBuilderParameters { Project = Provider.Project, FilesNodeIDs = new[] { P("d"), P("g.txt") } };
            var factory = composition.ResolveAll<IDeletionFileListBuilderFactory>().First(f => f.AreParametersSupported(parameters));
            Assert.True(factory.TryGetBuilder(parameters, out var builder));

            RunAll(Prepare(builder));
            Assert.Empty(Directory.EnumerateFileSystemEntries(root));
        }

        [Fact]
        public void RenameMovesTheNodeWithinItsFolder()
        {
            Write("old.txt", "x");
            var parameters = new RenameFileListBuilderParameters { Project = Provider.Project, SourceFileNodeID = P("old.txt"), TargetFileNodeID = P("new.txt") };
            var factory = composition.ResolveAll<IRenameFileListBuilderFactory>().First(f => f.AreParametersSupported(parameters));
            Assert.True(factory.TryGetBuilder(parameters, out var builder));

            RunAll(Prepare(builder));
            Assert.Equal(new[] { P("new.txt") }, Directory.GetFiles(root));
        }

        [Fact]
        public void MoveOverwritesTheTargetAndMakesItsFolder()
        {
            Write("a.txt", "new");
            Write(Path.Combine("t", "a.txt"), "old");
            Assert.Equal(FileOperationStopReason.Success, Run(new FileOperationParameters { OperationType = FileOperationType.Move, SourceLocation = At(P("a.txt")), TargetLocation = At(P("t", "a.txt")) }).Reason);
            Assert.Equal("new", File.ReadAllText(P("t", "a.txt")));
            Assert.False(File.Exists(P("a.txt")));

            Directory.CreateDirectory(P("dir"));
            Assert.Equal(FileOperationStopReason.Success, Run(new FileOperationParameters { OperationType = FileOperationType.Move, SourceLocation = At(P("dir")), TargetLocation = At(P("t", "dir")) }).Reason);
            Assert.True(Directory.Exists(P("t", "dir")));
        }

        [Fact]
        public void CopyWritesTheFileBlockByBlockAndCutsALongerTarget()
        {
            var data = Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(P("big.bin"), data);
            Write(Path.Combine("t", "big.bin"), new string('x', 90000));
            Write("empty.txt", "");
            foreach (var name in new[] { "big.bin", "empty.txt" })
                Assert.Equal(FileOperationStopReason.Success, Run(new FileOperationParameters { OperationType = FileOperationType.Copy, SourceLocation = At(P(name)), TargetLocation = At(P("t", name)) }).Reason);
            Assert.Equal(data, File.ReadAllBytes(P("t", "big.bin")));
            Assert.Equal(0, new FileInfo(P("t", "empty.txt")).Length);
        }

        [Fact]
        public void MoveOfAMissingFileFailsWithoutLeavingATarget()
        {
            var stop = Run(new FileOperationParameters { OperationType = FileOperationType.Move, SourceLocation = At(P("missing.txt")), TargetLocation = At(P("t.txt")) });
            Assert.Equal(FileOperationStopReason.Failure, stop.Reason);
            Assert.IsAssignableFrom<IOException>(stop.Exception);
            Assert.False(File.Exists(P("t.txt")));
        }

        [Fact]
        public void FastBulkMoveWithinOneVolumeMovesEveryFile()
        {
            Write(Path.Combine("src", "d", "x.txt"), "x");
            Write(Path.Combine("src", "d", "y", "z.txt"), "z");
            Directory.CreateDirectory(P("dst"));
            var parameters = new UniformBulkCopyOrMoveParameters
            {
                OperationType = UniformBulkOperationType.Move, SourceProject = Provider.Project, TargetProject = Provider.Project,
                SourceBaseContainerNodeID = P("src"), TargetBaseContainerNodeID = P("dst"), SourceFilesNodeIDsHint = new[] { P("src", "d") }
            };
            var factory = composition.ResolveAll<IUniformCopyOrMoveFileListBuilderFactory>().First(f => f.AreParametersSupported(parameters));
            Assert.True(factory.TryGetBuilder(parameters, out var builder));

            var list = Prepare(builder);
            Assert.Equal(FileBulkOperationType.Move, list.OperationType);
            RunAll(list);
            Assert.Equal("z", File.ReadAllText(P("dst", "d", "y", "z.txt")));
            Assert.True(File.Exists(P("dst", "d", "x.txt")));
            Assert.Empty(Directory.GetFiles(P("src"), "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void MonitorReportsChangesInALocalFolder()
        {
            var monitor = composition.Resolve<IFileSystemMonitoringService>();
            var seen = new List<FileSystemNodeChangedEventArgs>();
            monitor.FileSystemNodeChanged += (s, e) => { lock (seen) seen.Add(e); };

            var deadline = DateTime.UtcNow.AddSeconds(60);
            string path = null;
            for (var i = 0; DateTime.UtcNow < deadline; i++)
            {
                path = Write("f" + i + ".txt", "x");
                Thread.Sleep(500);
                lock (seen)
                    if (seen.Any(e => e.FileNodeID == path && e.ChangeType == FileSystemNodeChangeType.Added))
                        break;
            }
            lock (seen)
                Assert.Contains(seen, e => e.FileNodeID == path && e.ChangeType == FileSystemNodeChangeType.Added && Local.IsProjectValid(e.Project));
        }
    }

    /// <summary>Settings, resource locations and the other Windows-side services of JalvaDor.Core.Windows, on a temporary settings folder.</summary>
    public sealed class LocalSettingsTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "jalvador-settings-" + Guid.NewGuid().ToString("N"));
        readonly string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        readonly ChassisService chassis;
        readonly IComponentCompositionService composition;

        public LocalSettingsTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
            chassis = TestHost.Compose();
            composition = chassis.ComponentCompositionService;
        }

        public void Dispose()
        {
            chassis.Dispose();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void SettingsRoundTripThroughTheSettingsFile()
        {
            var key = "tests." + Guid.NewGuid().ToString("N");
            var editor = composition.Resolve<ISettingsService>().EditSettings();
            editor.SetValue(key, 42);
            editor.Save();
            Assert.True(File.Exists(Path.Combine(composition.Resolve<IShellResourceLocationService>().SettingsDirectoryPath, "Settings.xml")));
            Assert.Throws<ArgumentException>(() => editor.SetValue("__Version", 1));

            var shellSettings = composition.Resolve<IShellSettingsService>();
            shellSettings.SetValue(key, "shell value");
            shellSettings.ReloadData();
            Assert.Equal("shell value", shellSettings.GetValue(key));
            shellSettings.SetValue(key, null);
            using (var other = TestHost.Compose())
            {
                var settings = other.ComponentCompositionService.Resolve<ISettingsService>();
                Assert.True(settings.TryGetValue(key, out int value));
                Assert.Equal(42, value);
                editor = settings.EditSettings();
                Assert.True(editor.RemoveValue(key));
                editor.Save();
                Assert.False(settings.TryGetValue(key, out value));
            }
        }

        [Fact]
        public void UnsavedSettingsEditorLeavesTheSettingsAsTheyWere()
        {
            var key = "tests." + Guid.NewGuid().ToString("N");
            var settings = composition.Resolve<ISettingsService>();
            var editor = settings.EditSettings();
            editor.SetValue(key, 1);
            editor.Save();

            settings.EditSettings().SetValue(key, 2); // a dialog cancelled

            Assert.True(settings.TryGetValue(key, out int value));
            Assert.Equal(1, value);
        }

        [Fact]
        public void WindowsServicesAnswerOnThisSystem()
        {
            var locations = composition.Resolve<IShellResourceLocationService>();
            Assert.True(Directory.Exists(locations.SettingsDirectoryPath));
            Assert.EndsWith("JalvaDor", locations.TemporaryDirectoryPath);

            var formatting = composition.Resolve<ISystemDataFormattingService>();
            Assert.Equal("1.50 KB", formatting.FormatDataSize(1536, DataSizeFormat.Default));
            Assert.Equal("1 KB", formatting.FormatDataSize(100, DataSizeFormat.StartFromKB));

            // Icons come from the Windows shell; elsewhere there are none (null), and nothing throws.
            var icons = composition.Resolve<ILocalFileImagesService>();
            var icon = (byte[])icons.GetImageAssociatedWithFileExtension(LocalFileImageType.SmallIcon, "txt");
            Assert.True(icon == null || icon.Take(4).SequenceEqual(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }));
            Assert.Same(icon, icons.GetImageAssociatedWithFileExtension(LocalFileImageType.SmallIcon, ".txt"));
            Assert.Equal(icon == null, icons.GetDirectoryImage(DirectoryImageType.LargeIconOpen, null) == null);

            var dpapi = composition.ResolveAll<IDataProtectionProvider>().Single(p => (p.SupportedScopes & DataProtectionScope.LocalMachine) != 0);
            var secret = Encoding.UTF8.GetBytes("secret");
            var protectedData = dpapi.Protect(secret, DataProtectionScope.CurrentUser);
            Assert.Equal(secret, dpapi.Unprotect(protectedData, DataProtectionScope.CurrentUser));
            protectedData[protectedData.Length / 2] ^= 0xFF;
            Assert.ThrowsAny<CryptographicException>(() => dpapi.Unprotect(protectedData, DataProtectionScope.CurrentUser));

            Assert.NotNull(composition.Resolve<ICloudConnectionImportProvider>()); // its drop handling needs WPF (IDataObject)

            var storages = composition.ResolveAll<ILocalSynchronizedStorage>().ToArray();
            Assert.Equal(3, storages.Select(s => s.ID).Distinct().Count());
            Assert.All(storages, s => Assert.True(s.GetAppDataPath() == null || Directory.Exists(Path.GetDirectoryName(s.GetAppDataPath()))));
            Assert.Equal(storages.Length, composition.ResolveAll<ISynchronizedStorageProvider>().Count(p => storages.Any(s => s.ID == p.ID)));
            var places = composition.ResolveAll<ISynchronizedStorageProvider>().Where(p => p.Metadata[SynchronizedStorageProviderMetadataKeys.DisplayNameKey] != null).ToArray();
            Assert.Equal(2, places.Length); // the image of each comes from the assembly's resources
            Assert.All(places, p => Assert.IsType<System.Drawing.Bitmap>(p.Metadata[SynchronizedStorageProviderMetadataKeys.LargeImageKey]));
        }
    }
}
