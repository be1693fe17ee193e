using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using JalvaDor.Azure.Contracts;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.FilesCommon;
using JalvaDor.Azure.Contracts.FilesCommon.Cors;
using JalvaDor.Azure.Contracts.FilesCommon.PublicLink;
using JalvaDor.Azure.Contracts.Tables;
using JalvaDor.Azure.Contracts.UI;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Files.PublicLink;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Queues.ContextInfo;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Contracts.Queues.UI;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.Settings;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.Provider;
using JalvaDor.Contracts.Tables.UI;
using JalvaDor.Core;
using Microsoft.WindowsAzure.Storage.Blob;
using Xunit;

namespace JalvaDor.Tests
{
    /// <summary>Azurite (npm) on free ports of 127.0.0.1 with a temporary folder, and the file-share stand-in
    /// (stubs/AzureFileService, Node) beside it, for the tests of one class; stopped after them.</summary>
    public sealed class AzuriteServer : IDisposable
    {
        const string Account = "devstoreaccount1";
        const string Key = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
        readonly Process process, files;
        readonly string folder = Path.Combine(Path.GetTempPath(), "jd-azurite-" + Guid.NewGuid().ToString("N"));
        public readonly string ConnectionString;

        public AzuriteServer()
        {
            Directory.CreateDirectory(folder);
            // A test server's port may come again for the next server: pooled connections to the old one must be gone by then
            // (Mono would send the next request down them). Every test server sets this before it serves.
            System.Net.ServicePointManager.MaxServicePointIdleTime = 1000;
            int blob = TestHost.FreePort(), queue = TestHost.FreePort(), table = TestHost.FreePort();
            process = Process.Start(new ProcessStartInfo("azurite",
                $"--silent --skipApiVersionCheck --loose --location \"{folder}\" --blobHost 127.0.0.1 --blobPort {blob} --queueHost 127.0.0.1 --queuePort {queue} --tableHost 127.0.0.1 --tablePort {table}")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
                EnvironmentVariables = { ["NODE_OPTIONS"] = $"--require \"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AzuriteNoContent.js")}\"" }
            });
            int file = TestHost.FreePort();
            files = Process.Start(new ProcessStartInfo("node", $"\"{Path.Combine(Stubs(), "AzureFileService", "server.js")}\" {file}") { UseShellExecute = false });
            foreach (var port in new[] { blob, queue, table, file })
                TestHost.WaitForPort(port);
            ConnectionString = $"DefaultEndpointsProtocol=http;AccountName={Account};AccountKey={Key};" +
                $"BlobEndpoint=http://127.0.0.1:{blob}/{Account};QueueEndpoint=http://127.0.0.1:{queue}/{Account};TableEndpoint=http://127.0.0.1:{table}/{Account};FileEndpoint=http://127.0.0.1:{file}/{Account}";
        }

        // stubs/ of the repository, above the tests' output folder
        static string Stubs()
        {
            for (var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "stubs", "AzureFileService")))
                    return Path.Combine(d.FullName, "stubs");
            throw new DirectoryNotFoundException("stubs/AzureFileService");
        }

        public void Dispose()
        {
            foreach (var p in new[] { process, files })
                try { if (!p.HasExited) { p.Kill(); p.WaitForExit(10000); } } catch (InvalidOperationException) { }
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }

    /// <summary>Azure Storage (JalvaDor.Azure): connections, tables and queues against Azurite, through the composed services.</summary>
    public sealed class AzureTests : IClassFixture<AzuriteServer>, IDisposable
    {
        readonly ChassisService chassis = TestHost.Compose();
        readonly IComponentCompositionService composition;
        readonly AzuriteServer server;
        readonly IProject project;

        public AzureTests(AzuriteServer server)
        {
            this.server = server;
            composition = chassis.ComponentCompositionService;
            composition.RegisterComponent<IAzureFileSystemUIService>(new NoImages());
            project = Connection(server.ConnectionString);
        }

        public void Dispose() => chassis.Dispose();

        IProject Connection(string connectionString)
        {
            var p = composition.NewProject();
            p.Name = "Azurite";
            p.SetProperty("CloudProviderID", "Azure");
            p.SetProperty("ConnectionString", connectionString);
            return p;
        }

        static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        IAzureConnectionService Connections => composition.Resolve<IAzureConnectionService>();

        [Fact]
        public void ConnectionDataAndConnectionString()
        {
            var data = new AzureConnectionData { AccountName = "acct", AccountKey = "a2V5", UseSsl = true };
            string cs = Connections.MakeConnectionString(data);
            Assert.Equal("DefaultEndpointsProtocol=https;AccountName=acct;AccountKey=a2V5", cs);

            var p = Connection(cs);
            p.SetCdnEndpoint("http://cdn.example.org");
            p.SetNewContainerAccessType(BlobContainerPublicAccessType.Blob);
            var read = Connections.GetConnectionData(p);
            Assert.Equal(("acct", "a2V5", true, false, "http://cdn.example.org"), (read.AccountName, read.AccountKey, read.UseSsl, read.IsDevelopmentStorage, read.CdnEndpoint));
            Assert.Equal(BlobContainerPublicAccessType.Blob, p.GetNewContainerAccessType());
            Assert.True(Connections.IsProjectValid(p));

            var dev = Connections.GetDevelopmentAccountData();
            Assert.True(dev.IsDevelopmentStorage);
            Assert.Equal("devstoreaccount1", dev.AccountName);
            Assert.Equal("UseDevelopmentStorage=true", Connections.MakeConnectionString(dev));

            // the Azurite connection has tables, so it is no blob-only account; its test lists the containers
            Assert.False(Connections.IsBlobStorageConnection(server.ConnectionString).Result);
            Connections.Test(project);
            string dead = System.Text.RegularExpressions.Regex.Replace(server.ConnectionString, @"BlobEndpoint=http://127\.0\.0\.1:\d+", "BlobEndpoint=http://127.0.0.1:" + TestHost.FreePort());
            Assert.ThrowsAny<Microsoft.WindowsAzure.Storage.StorageException>(() => Connections.Test(Connection(dead)));
        }

        [Theory]
        [InlineData("cdn.example.org", null)]
        [InlineData("https://cdn.example.org/", null)]
        [InlineData("ftp://cdn.example.org", "The CDN endpoint must start with http:// or https://.")]
        [InlineData("http://cdn.example.org/path", "The CDN endpoint must not contain a path.")]
        [InlineData("http://cdn.example.org/?a=1", "The CDN endpoint must not contain a query.")]
        public void CdnEndpointIsValidated(string endpoint, string error) =>
            Assert.Equal(error, Connections.ValidateCdnEndpoint(endpoint));

        [Fact]
        public void ConnectionStringErrorsAndDevelopmentEndpoint()
        {
            Assert.Throws<Exception>(() => Connections.GetConnectionData(Connection("AccountName=a;AccountName=b")));
            Assert.Throws<Exception>(() => Connections.GetConnectionData(Connection("AccountName")));
            Assert.True(Connections.GetConnectionData(Connection("BlobEndpoint=http://127.0.0.1:10000/devstoreaccount1")).IsDevelopmentStorage);
            var trailing = Connections.GetConnectionData(Connection("DefaultEndpointsProtocol=https;AccountName=acct;AccountKey=a2V5;"));
            Assert.Equal(("acct", "a2V5", true), (trailing.AccountName, trailing.AccountKey, trailing.UseSsl));
            Assert.False(Connections.IsProjectValid(Connection(server.ConnectionString).With("CloudProviderID", "Local")));
        }

        [Fact]
        public void TablesAndEntities()
        {
            var tables = composition.Resolve<ITablesProviderService>().GetProvider(project);
            string name = Unique("t");
            tables.CreateNamespace(name);
            Assert.Contains(name, tables.GetNamespaces());

            ITableEntity Entity(string pk, string rk, int n)
            {
                var e = tables.CreateNewEntity();
                e.ID.SetKey("PartitionKey", pk);
                e.ID.SetKey("RowKey", rk);
                e.Properties.SetProperty("N", TableEntityPropertyType.Int32, n);
                return e;
            }
            tables.InsertEntity(name, Entity("p", "1", 1));
            tables.InsertEntity(name, Entity("p", "2", 2));
            tables.InsertEntity(name, Entity("q", "1", 3));
            tables.UpdateEntity(name, Entity("q", "1", 30));

            var all = tables.GetEntities(name, null);
            Assert.Equal(3, all.Length);
            var got = tables.GetEntity(name, all.Single(e => (string)e.ID.GetKey("PartitionKey").Value == "q").ID);
            Assert.Equal("1", got.ID.GetKey("RowKey").Value);
            Assert.Equal(30, got.Properties.Single(p => p.Name == "N").Value);
            Assert.Single(tables.GetEntities(name, "N gt 2"));

            int deleted = 0;
            tables.DeleteEntities(name, all.Where(e => (string)e.ID.GetKey("PartitionKey").Value == "p").Select(e => e.ID).ToArray(), n => deleted = n);
            Assert.Equal(2, deleted);
            Assert.Single(tables.GetEntities(name, null));

            tables.DeleteNamespace(name);
            Assert.DoesNotContain(name, tables.GetNamespaces());
        }

        [Fact]
        public void QueuesAndMessages()
        {
            var queues = composition.Resolve<IQueuesProviderService>().GetProvider(project);
            string name = Unique("q");
            queues.CreateQueue(name);
            Assert.Contains(name, queues.GetQueues());

            queues.InsertMessage(name, "first", 3600, 0);
            queues.InsertMessage(name, "second", 3600, 0);
            queues.InsertMessage(name, "later", 3600, 600); // not visible yet
            Assert.Equal(new[] { "first", "second" }, queues.PeekMessages(name).Select(m => m.Content));

            queues.GetMessage(name); // dequeued: hidden for a while, not deleted
            Assert.Equal(new[] { "second" }, queues.PeekMessages(name).Select(m => m.Content));

            queues.ClearQueue(name);
            Assert.Empty(queues.PeekMessages(name));
            queues.DeleteQueue(name);
            Assert.DoesNotContain(name, queues.GetQueues());
        }

        [Theory]
        [InlineData("orders", null)]
        [InlineData("ab", "The table name must be from 3 to 63 characters long.")]
        [InlineData("1abc", "The table name must not start with a digit.")]
        [InlineData("ab-c", "The table name may contain only letters and digits.")]
        public void TableNamesAreValidated(string name, string error) =>
            Assert.Equal(error, composition.Resolve<ITablesContextInfoProviderService>().GetProvider(project)
                .ValidateNamespaceName(new TablesNameValidationParameters { ValueToValidate = name }));

        [Theory]
        [InlineData("my-queue1", null)]
        [InlineData("-queue", "The queue name must not start or end with '-'.")]
        [InlineData("queue-", "The queue name must not start or end with '-'.")]
        [InlineData("Queue", "The queue name may contain only lowercase letters, digits and '-'.")]
        [InlineData("q", "The queue name must be from 3 to 63 characters long.")]
        public void QueueNamesAreValidated(string name, string error) =>
            Assert.Equal(error, composition.Resolve<IQueuesContextInfoProviderService>().GetProvider(project)
                .ValidateQueueName(new QueuesNameValidationParameters { ValueToValidate = name }));

        [Theory]
        [InlineData("/", "box-1", null)]
        [InlineData("/", "Box", "The container name may contain only lowercase letters.")]
        [InlineData("/", "my--box", "A container name may not contain consecutive dashes.")]
        [InlineData("/", "-box", "The container name may not start with a dash.")]
        [InlineData("/box", "a/b", "Syntax of the node name is invalid.")]
        public void ContainerAndBlobNamesAreValidated(string parent, string name, string error)
        {
            var blobs = composition.Resolve<IFileSystemProviderService>().GetProvider(project, "Blobs");
            var info = composition.Resolve<IFileSystemContextInfoProviderService>().GetProvider(project, "Blobs");
            Assert.Equal(error, info.ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters
            {
                ParentID = blobs.GetNodeIDFromPath(parent, FileSystemNodeType.Container),
                NodeName = name,
                NodeType = FileSystemNodeType.Container
            }));
        }

        [Fact]
        public void EntityKeyAndPropertyNamesAreValidated()
        {
            var info = composition.Resolve<ITablesContextInfoProviderService>().GetProvider(project);
            string Key(string v) => info.ValidateEntityKey(new TablesNameValidationParameters { ValueToValidate = v });
            string Property(string v) => info.ValidateEntityPropertyName(new TablesNameValidationParameters { ValueToValidate = v });
            Assert.Null(Key("a b"));
            Assert.NotNull(Key("a/b"));
            Assert.NotNull(Key("a\u0007"));
            Assert.Null(Property("_count2"));
            Assert.NotNull(Property("2count"));
            Assert.NotNull(Property("a-b"));
        }
    }

    /// <summary>Blobs (JalvaDor.Azure) against Azurite, through the composed services, the file operations of JalvaDor.Core and the provider's own agents.</summary>
    public sealed class AzureBlobTests : IClassFixture<AzuriteServer>, IDisposable
    {
        readonly ChassisService chassis = TestHost.Compose();
        readonly IComponentCompositionService composition;
        readonly IProject project;
        readonly IFileSystemProvider blobs, local;
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jd-azure-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string container = "c" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public AzureBlobTests(AzuriteServer server)
        {
            composition = chassis.ComponentCompositionService;
            composition.RegisterComponent<IAzureFileSystemUIService>(new NoImages()); // the window part's images
            project = composition.NewProject().With("CloudProviderID", "Azure").With("ConnectionString", server.ConnectionString);
            blobs = composition.Resolve<IFileSystemProviderService>().GetProvider(project, "Blobs");
            local = composition.Resolve<ILocalFileSystemService>().GetProvider();
        }

        public void Dispose()
        {
            chassis.Dispose();
            Directory.Delete(folder, true);
        }

        IFileBulkOperationsService Bulk => composition.Resolve<IFileBulkOperationsService>();
        string ID(string path, FileSystemNodeType type = FileSystemNodeType.Container) => blobs.GetNodeIDFromPath(path, type);
        string[] Names(string id) => blobs.GetChildNodes(id, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).Select(n => n.Name).OrderBy(n => n).ToArray();
        string Text(string path) => new StreamReader(blobs.OpenFileForReadingAsync(new FileReadingParameters { FileNodeID = ID(path, FileSystemNodeType.File) }).Result).ReadToEnd();

        void Run(IFileBulkOperationPreparationAgent builder) => Bulk.RunToCompletion(builder);

        void Create(string parentPath, string path) =>
            Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = project, ServiceName = "Blobs", ParentFileNodeID = ID(parentPath), DirectoryFileNodeID = ID(path) }));

        void Copy(IProject from, string fromService, string source, string sourceBase, IProject to, string toService, string target) =>
            Run(Bulk.GetUniformCopyOrMoveFileListBuilder(new UniformBulkCopyOrMoveParameters
            {
                OperationType = UniformBulkOperationType.Copy,
                SourceProject = from, SourceServiceName = fromService, SourceFilesNodeIDsHint = new[] { source }, SourceBaseContainerNodeID = sourceBase,
                TargetProject = to, TargetServiceName = toService, TargetBaseContainerNodeID = target
            }));

        // a/x.txt, a/sub/y.txt uploaded from the disk into the container
        void Upload()
        {
            Directory.CreateDirectory(Path.Combine(folder, "a", "sub"));
            File.WriteAllText(Path.Combine(folder, "a", "x.txt"), "x text");
            File.WriteAllText(Path.Combine(folder, "a", "sub", "y.txt"), "y text");
            Create("/", "/" + container);
            Copy(local.Project, null, Path.Combine(folder, "a"), folder, project, "Blobs", ID("/" + container));
        }

        [Fact]
        public void CreateBrowseUploadAndDownload()
        {
            project.SetNewContainerAccessType(BlobContainerPublicAccessType.Blob);
            Upload();
            Create("/" + container, "/" + container + "/made");

            Assert.Contains(container, Names(blobs.RootNodeID));
            Assert.Equal(new[] { "a", "made" }, Names(ID("/" + container)));
            Assert.Equal(new[] { "sub", "x.txt" }, Names(ID("/" + container + "/a")));
            Assert.Equal("y text", Text("/" + container + "/a/sub/y.txt"));
            var azure = composition.Resolve<IAzureFileSystemService>().GetBlobsProvider(project);
            Assert.Equal(BlobContainerPublicAccessType.Blob, azure.GetContainerReference(ID("/" + container)).GetPermissions().PublicAccess);
            Assert.Equal("text/plain", azure.GetBlobReference(ID("/" + container + "/a/x.txt", FileSystemNodeType.File)).FetchAttributesAndGet().ContentType);

            var back = Directory.CreateDirectory(Path.Combine(folder, "back")).FullName;
            Copy(project, "Blobs", ID("/" + container + "/a"), ID("/" + container), local.Project, null, back);
            Assert.Equal("y text", File.ReadAllText(Path.Combine(back, "a", "sub", "y.txt")));
            Assert.Equal("x text", File.ReadAllText(Path.Combine(back, "a", "x.txt")));
        }

        // A new folder is empty: the marker blob that makes it ("made/") is not listed as a file in it.
        [Fact]
        public void NewFolderListsEmpty()
        {
            Create("/", "/" + container);
            Create("/" + container, "/" + container + "/made");

            Assert.Equal(new[] { "made" }, Names(ID("/" + container)));
            Assert.Empty(Names(ID("/" + container + "/made")));
        }

        // A name with a space is stored as it is, not escaped.
        [Fact]
        public void BlobNameWithASpaceIsKept()
        {
            File.WriteAllText(Path.Combine(folder, "space name.txt"), "spaced");
            Create("/", "/" + container);
            Copy(local.Project, null, Path.Combine(folder, "space name.txt"), folder, project, "Blobs", ID("/" + container));

            var stored = composition.Resolve<IAzureFileSystemService>().GetBlobsProvider(project).GetContainerReference(ID("/" + container)).ListBlobs().OfType<CloudBlockBlob>();
            Assert.Equal(new[] { "space name.txt" }, stored.Select(b => b.Name));
            Assert.Equal(new[] { "space name.txt" }, Names(ID("/" + container)));
        }

        [Fact]
        public void CopyDeleteAndRenameInTheStorage()
        {
            Upload();
            Copy(project, "Blobs", ID("/" + container + "/a/sub"), ID("/" + container + "/a"), project, "Blobs", ID("/" + container));
            Assert.Equal("y text", Text("/" + container + "/sub/y.txt"));

            Run(Bulk.GetDeletionFileListBuilder(new DeletionFileListBuilderParameters { Project = project, ServiceName = "Blobs", FilesNodeIDs = new[] { ID("/" + container + "/a") } }));
            Assert.Equal(new[] { "sub" }, Names(ID("/" + container)));

            Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = project, ServiceName = "Blobs", SourceFileNodeID = ID("/" + container + "/sub/y.txt", FileSystemNodeType.File), TargetFileNodeID = ID("/" + container + "/sub/z.txt", FileSystemNodeType.File) }));
            Assert.Equal(new[] { "z.txt" }, Names(ID("/" + container + "/sub")));

            // a renamed container keeps its access level
            var azure = composition.Resolve<IAzureFileSystemService>().GetBlobsProvider(project);
            azure.GetContainerReference(ID("/" + container)).SetPermissions(new BlobContainerPermissions { PublicAccess = BlobContainerPublicAccessType.Container });
            Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = project, ServiceName = "Blobs", SourceFileNodeID = ID("/" + container), TargetFileNodeID = ID("/" + container + "r") }));
            Assert.DoesNotContain(container, Names(blobs.RootNodeID));
            Assert.Equal("y text", Text("/" + container + "r/sub/z.txt"));
            Assert.Equal(BlobContainerPublicAccessType.Container, azure.GetContainerReference(ID("/" + container + "r")).GetPermissions().PublicAccess);
        }

        // A virtual disk (.vhd) goes up as a page blob, its length rounded up to whole 512-byte pages.
        [Fact]
        public void VirtualDiskIsUploadedAsPageBlob()
        {
            File.WriteAllBytes(Path.Combine(folder, "disk.vhd"), Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray());
            Create("/", "/" + container);
            Copy(local.Project, null, Path.Combine(folder, "disk.vhd"), folder, project, "Blobs", ID("/" + container));

            var blob = composition.Resolve<IAzureFileSystemService>().GetBlobsProvider(project).GetBlobReference(ID("/" + container + "/disk.vhd", FileSystemNodeType.File));
            var properties = blob.FetchAttributesAndGet();
            Assert.Equal((BlobType.PageBlob, 1024L), (properties.BlobType, properties.Length));
        }

        // A source that reads short (a cloud file, read block by block) keeps all its bytes before the padding.
        [Fact]
        public void VirtualDiskPaddingKeepsShortReads()
        {
            var data = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            var source = new JalvaDor.Framework.IO.BufferedReadStream(new JalvaDor.Framework.IO.BufferedReadStreamParameters
                { Length = 1000, ReadSizeInBytes = 300, ReadToStreamCallback = (s, o, n, ct) => s.WriteAsync(data, (int)o, n, ct) });
            var padded = (Stream)Activator.CreateInstance(Type.GetType("LengthLimitedStream, JalvaDor.Azure", true), 1024L, source, 1000L);
            var read = new MemoryStream();
            padded.CopyTo(read);
            Assert.Equal(data.Concat(new byte[24]), read.ToArray());
        }

        [Fact]
        public void PropertiesMetadataAccessLevelAndCors()
        {
            Upload();
            string blob = ID("/" + container + "/a/x.txt", FileSystemNodeType.File), box = ID("/" + container);
            Assert.True(composition.ResolveAll<IFilePropertySavingProviderFactory>().Any(f => f.TryGetProvider(project, "Blobs", out var p) && Save(p,
                Change(blob, "ContentType", "text/markdown"), Change(blob, "CacheControl", "no-cache"),
                Change(blob, "Metadata", new Dictionary<string, string> { { "owner", "me" } }),
                Change(box, "PublicAccess", BlobContainerPublicAccessType.Container),
                Change(box, "Cors", new CorsConfiguration { Entries = new List<CorsEntry> { new CorsEntry { Value = "http://example.org", Methods = CorsMethods.Get } } }))));

            var node = blobs.GetNodeByID(blob, FileSystemNodeProperties.ContentType | FileSystemNodeProperties.CacheControl);
            Assert.Equal(("text/markdown", "no-cache"), (node.ContentType, node.CacheControl));
            var azure = composition.Resolve<IAzureFileSystemService>().GetBlobsProvider(project);
            Assert.Equal("me", azure.GetBlobReference(blob).FetchAttributesAndGet(b => b.Metadata["owner"]));
            Assert.Equal(BlobContainerPublicAccessType.Container, azure.GetContainerReference(box).GetPermissions().PublicAccess);
            var cors = composition.Resolve<IAzureCorsService>().GetCorsAsync(project, "Blobs").Result;
            Assert.Equal("http://example.org", cors.Entries.Single().Value);
            Assert.Equal(CorsMethods.Get, cors.Entries.Single().Methods);
        }

        // File shares, on the stand-in file service: create a share and a directory, upload, browse, download, rename, delete.
        [Fact]
        public void FileShares()
        {
            var shares = composition.Resolve<IFileSystemProviderService>().GetProvider(project, "Files");
            string S(string path, FileSystemNodeType type = FileSystemNodeType.Container) => shares.GetNodeIDFromPath(path, type);
            string[] List(string id) => shares.GetChildNodes(id, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).Select(n => n.Name).OrderBy(n => n).ToArray();
            string share = "/" + container;

            Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = project, ServiceName = "Files", ParentFileNodeID = shares.RootNodeID, DirectoryFileNodeID = S(share) }));
            Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = project, ServiceName = "Files", ParentFileNodeID = S(share), DirectoryFileNodeID = S(share + "/made") }));
            Directory.CreateDirectory(Path.Combine(folder, "a", "sub"));
            File.WriteAllText(Path.Combine(folder, "a", "x.txt"), "x text");
            File.WriteAllText(Path.Combine(folder, "a", "sub", "y.txt"), new string('y', 3000000));
            Copy(local.Project, null, Path.Combine(folder, "a"), folder, project, "Files", S(share));

            Assert.Contains(container, List(shares.RootNodeID));
            Assert.Equal(new[] { "a", "made" }, List(S(share)));
            Assert.Equal(new[] { "sub", "x.txt" }, List(S(share + "/a")));
            Assert.Equal(3000000, shares.GetNodeByID(S(share + "/a/sub/y.txt", FileSystemNodeType.File), FileSystemNodeProperties.Size).Size);

            // a file's properties saved as the Properties window saves them, through the shares' saving provider
            string x = S(share + "/a/x.txt", FileSystemNodeType.File);
            Assert.True(composition.ResolveAll<IFilePropertySavingProviderFactory>().Any(f => f.TryGetProvider(project, "Files", out var p) &&
                Save(p, Change(x, "ContentType", "text/markdown"), Change(x, "CacheControl", "no-cache"))));
            var saved = shares.GetNodeByID(x, FileSystemNodeProperties.ContentType | FileSystemNodeProperties.CacheControl);
            Assert.Equal(("text/markdown", "no-cache"), (saved.ContentType, saved.CacheControl));

            var back = Directory.CreateDirectory(Path.Combine(folder, "back")).FullName;
            Copy(project, "Files", S(share + "/a"), S(share), local.Project, null, back);
            Assert.Equal(new string('y', 3000000), File.ReadAllText(Path.Combine(back, "a", "sub", "y.txt")));
            File.WriteAllText(Path.Combine(folder, "empty.txt"), "");
            Copy(local.Project, null, Path.Combine(folder, "empty.txt"), folder, project, "Files", S(share + "/made"));
            Assert.Equal(0, shares.GetNodeByID(S(share + "/made/empty.txt", FileSystemNodeType.File), FileSystemNodeProperties.Size).Size);

            Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = project, ServiceName = "Files", SourceFileNodeID = S(share + "/a/x.txt", FileSystemNodeType.File), TargetFileNodeID = S(share + "/a/z.txt", FileSystemNodeType.File) }));
            Assert.Equal(new[] { "sub", "z.txt" }, List(S(share + "/a")));

            Run(Bulk.GetDeletionFileListBuilder(new DeletionFileListBuilderParameters { Project = project, ServiceName = "Files", FilesNodeIDs = new[] { S(share + "/a") } }));
            Assert.Equal(new[] { "made" }, List(S(share)));
            Run(Bulk.GetDeletionFileListBuilder(new DeletionFileListBuilderParameters { Project = project, ServiceName = "Files", FilesNodeIDs = new[] { S(share) } }));
            Assert.DoesNotContain(container, List(shares.RootNodeID));
        }

        // The connection's Cloud Explorer nodes: root -> Blob, Table and Queue Storage; Blob Storage's default command opens the
        // Azure/local file manager, Table Storage's the tables window; a blob-only account keeps only Blob Storage.
        [Fact]
        public void CloudExplorerNodesOpenTheirWindows()
        {
            Create("/", "/" + container);
            var log = new List<string>();
            var windows = new List<IToolWindow>();
            var panels = new Dictionary<string, IFileSystemProvider>();
            Func<string, IFileManagementPanelUI> panel = side => WorkspaceTests.Fake.Of<IFileManagementPanelUI>((m, a) =>
                m == "get_FileSystemUI" ? WorkspaceTests.Fake.Of<IFileSystemUI>((m2, a2) => { if (m2 == "set_FileSystemProvider") panels[side] = (IFileSystemProvider)a2[0]; return null; }) : null);
            var files = WorkspaceTests.Fake.Of<IFileManagementUI>((m, a) => m == "get_LeftPanel" ? panel("left") : m == "get_RightPanel" ? panel("right") : m == "get_UI" ? "files" : null);
            object tablesProvider = null;
            var tables = WorkspaceTests.Fake.Of<ITablesUI>((m, a) => { log.Add(m); if (m == "set_TablesProvider") tablesProvider = a[0]; return m == "get_UI" ? "tables" : null; });
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IAzureCloudConnectionUIService>((m, a) => m == "get_CloudExplorerConnectionImage" ? "image" : null));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IFileManagementUIService>((m, a) => files));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<ITablesUIService>((m, a) => tables));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IQueuesUIService>((m, a) => null));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<JalvaDor.Contracts.Shell.IShellService>((m, a) => null));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IShellSettingsService>((m, a) => null));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<ICloudExplorerService>((m, a) => { log.Add(m); return null; }));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IToolWindowsService>((m, a) => { log.Add(m); if (m == "AddToolWindow") windows.Add((IToolWindow)a[0]); return null; }));
            project.Name = "My Azure";
            project.SetProperty("JalvaDor.ProjectType", "5B130074-52DF-477D-B72E-9135B359E9E2");
            project.SetIsBlobStorage(false); // known, so that no probe of the table service is made

            var provider = composition.Resolve<ICloudUIProviderService>().GetCloudUIProvider(project);
            provider.AddUI(null);
            var nodes = provider.CloudExplorerNodeProvider;
            var root = nodes.GetNodeByID(nodes.ProviderNodeID);
            Assert.Equal(("My Azure", "image"), (root.Name, root.Image));
            Assert.Contains("AddNodeProvider", log);
            ICloudExplorerNode[] Children() => nodes.GetChildNodeIDs(nodes.ProviderNodeID).Select(nodes.GetNodeByID).ToArray();
            Assert.Equal(new[] { "Blob Storage", "Table Storage", "Queue Storage" }, Children().Select(n => n.Name));
            Assert.Equal(CloudExplorerNodeType.Connection, root.Type);
            Assert.All(Children(), n => Assert.Equal(CloudExplorerNodeType.Other, n.Type));

            Children()[0].MenuItems.ItemCommands.Single(i => i.IsDefault).Execute(new MenuItemCommandExecutedEventArgs());
            Assert.Equal(("files", "Azure Blobs @ 'My Azure'"), (windows[0].UI, windows[0].Header));
            Assert.Contains(container, panels["left"].GetChildNodes(panels["left"].RootNodeID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name).Select(n => n.Name));
            Assert.Equal(local, panels["right"]);

            Children()[1].MenuItems.ItemCommands.Single(i => i.IsDefault).Execute(new MenuItemCommandExecutedEventArgs());
            Assert.Equal("tables", windows[1].UI);
            Assert.Equal(project, ((IAzureTablesProvider)tablesProvider).Project);
            Assert.Contains("OpenNamespaces", log);

            project.SetIsBlobStorage(true);
            provider.ApplyItemChanges(project, out bool reload);
            Assert.True(reload);
            Assert.Contains("RemoveToolWindow", log);
            Assert.Equal(new[] { "Blob Storage" }, Children().Select(n => n.Name));
        }

        static FilePropertyChangeInfo Change(string id, string type, object value) => new FilePropertyChangeInfo { FileNodeID = id, ChangeType = type, NewValue = value };

        static bool Save(IFilePropertySavingProvider provider, params FilePropertyChangeInfo[] changes)
        {
            provider.SaveChangesAsync(changes, null).Wait();
            return true;
        }

        [Fact]
        public void PublicAndSignedLinksReadTheBlob()
        {
            Upload();
            var links = composition.Resolve<IFilePublicLinkService>();
            Assert.True(links.CanGetPublicLink(project, "Blobs"));
            string blob = ID("/" + container + "/a/x.txt", FileSystemNodeType.File);
            using (var http = new HttpClient())
            {
                string signed = links.GetPublicLinkAsync(project, "Blobs", blob).Result;
                Assert.Contains("sig=", signed);
                Assert.Equal("x text", http.GetStringAsync(signed).Result);

                composition.Resolve<IAzureFileSystemService>().GetBlobsProvider(project).GetContainerReference(ID("/" + container))
                    .SetPermissions(new BlobContainerPermissions { PublicAccess = BlobContainerPublicAccessType.Blob });
                // the link dialog's automatic choice: an anonymous link for a blob of a public container, on the CDN if one is set
                var dialog = composition.Resolve<IAzurePublicLinkService>();
                var auto = new AzurePublicLinkRetrievalConfiguration { Project = project, ServiceName = "Blobs", FileSystemNodeID = blob, Mode = AzurePublicLinkRetrievalMode.Auto };
                string anonymous = dialog.GetPublicLinkAsync(auto).Result;
                Assert.DoesNotContain("sig=", anonymous);
                Assert.Equal("x text", http.GetStringAsync(anonymous).Result);
                project.SetCdnEndpoint("http://cdn.example.org");
                auto.ConsiderCdn = true;
                string cdn = dialog.GetPublicLinkAsync(auto).Result; // Azurite's addresses carry the account in the path
                Assert.True(cdn.StartsWith("http://cdn.example.org/") && cdn.EndsWith("/" + container + "/a/x.txt"), cdn);
            }
        }
    }

    /// <summary>The container images the window part (006) gives the providers; none here.</summary>
    sealed class NoImages : IAzureFileSystemUIService
    {
        public object ContainerSmallImage => null;
        public object ContainerLargeImage => null;
    }

    static class BlobTestExtensions
    {
        public static BlobProperties FetchAttributesAndGet(this CloudBlob blob)
        {
            blob.FetchAttributes();
            return blob.Properties;
        }

        public static T FetchAttributesAndGet<T>(this CloudBlob blob, Func<CloudBlob, T> get)
        {
            blob.FetchAttributes();
            return get(blob);
        }
    }

    static class ProjectTestExtensions
    {
        public static IProject With(this IProject project, string name, string value)
        {
            project.SetProperty(name, value);
            return project;
        }
    }
}
