using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Shell;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.FileSystem.Security;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Core;
using JalvaDor.Google.Client.Storage;
using JalvaDor.Google.Client.Storage.Data;
using JalvaDor.Google.Client.Storage.Auth.OAuth;
using JalvaDor.Google.Client.Storage.Shared;
using JalvaDor.Google.Contracts.AccessControl;
using JalvaDor.Google.Contracts.Authentication;
using JalvaDor.Google.Contracts.Authentication.UI;
using JalvaDor.Google.Contracts.Connection;
using JalvaDor.Google.Contracts.Cors;
using JalvaDor.Google.Contracts.PublicLink;
using JalvaDor.Google.Contracts.UI;
using JalvaDor.Google.Contracts.FileSystem;
using JalvaDor.Google.Contracts.FileSystem.StorageClass;
using JalvaDor.Google.Contracts.Region;
using Xunit;

namespace JalvaDor.Tests
{
    /// <summary>A Google Cloud Storage connection (JalvaDor.Google) on the stand-in XML API server, through the composed services.</summary>
    public sealed class GoogleTests : IClassFixture<GcsServer>, IDisposable
    {
        readonly GcsServer server;
        readonly ChassisService chassis = TestHost.Compose();
        readonly IComponentCompositionService composition;
        readonly string root = Path.Combine(Path.GetTempPath(), "jd-google-" + Guid.NewGuid().ToString("N"));

        public GoogleTests(GcsServer server)
        {
            this.server = server;
            composition = chassis.ComponentCompositionService;
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            chassis.Dispose();
            Directory.Delete(root, true);
        }

        IGoogleConnectionService Connections => composition.Resolve<IGoogleConnectionService>();

        IProject Connection(string secret = GcsServer.SecretKey, Action<GoogleConnectionData> change = null)
        {
            var project = composition.NewProject();
            project.SetProperty("JalvaDor.ProjectType", "E0615683-938F-4512-8F68-B09CC4D25FEB");
            var data = new GoogleConnectionData
            {
                ProjectID = "jd-test",
                Authentication = GoogleAuthenticationType.AccessKeys,
                AccessKey = GcsServer.AccessKey,
                SecretKey = secret,
                Endpoint = server.Endpoint.AbsoluteUri,
            };
            change?.Invoke(data);
            project.SetProperty("ConnectionString", Connections.MakeConnectionString(data));
            return project;
        }

        IGoogleFileSystemProvider Provider(IProject project) => composition.Resolve<IGoogleFileSystemService>().GetProvider(project);

        // A bucket with a.txt, b.txt, c.txt, d/ (an empty folder marker), d/x.txt, e/f/y.txt.
        string NewBucket(IGoogleFileSystemProvider provider)
        {
            var bucket = provider.AquireClient().GetBucketReference("b" + Guid.NewGuid().ToString("N").Substring(0, 12));
            bucket.Create(BucketLocation.EU, StorageClass.DurableReducedAvailability);
            foreach (var key in new[] { "a.txt", "b.txt", "c.txt", "d/", "d/x.txt", "e/f/y.txt" })
            {
                var obj = bucket.Client.GetObjectFromUri(new Uri(bucket.Uri + "/" + key));
                obj.UploadFromStream(new MemoryStream(Encoding.UTF8.GetBytes("text of " + key)));
            }
            return bucket.Name;
        }

        // The connection string keeps every setting (the endpoint too) and Test lists the buckets; a wrong key fails
        // with the service's own error; the portable form keeps the keys and the endpoint, not the OAuth client.
        [Fact]
        public void ConnectionRoundTripsAndTests()
        {
            var project = Connection();
            var data = Connections.GetConnectionData(project);
            Assert.Equal(("jd-test", GoogleAuthenticationType.AccessKeys, GcsServer.AccessKey, GcsServer.SecretKey, server.Endpoint.AbsoluteUri, false),
                (data.ProjectID, data.Authentication, data.AccessKey, data.SecretKey, data.Endpoint, data.UseSsl));
            Assert.True(Connections.IsProjectValid(project));
            Connections.Test(project);

            var refused = Assert.Throws<StorageException>(() => Connections.Test(Connection("wrong")));
            Assert.StartsWith("SignatureDoesNotMatch", refused.Message);

            var portable = Connections.GetActualConnectionStringFromUniversal(project.GetProperty("ConnectionString"), true);
            Assert.Contains("endpoint=" + server.Endpoint.AbsoluteUri, portable);
            Assert.DoesNotContain("client_id", portable);
            Assert.DoesNotContain("authentication", portable);
        }

        // Buckets at the root; in a bucket its files and folders over several listing pages (the server pages by 2),
        // the folder marker "d/" shown as the folder d only; all descendants include the folders a key implies.
        [Fact]
        public void BrowseBucketsFoldersAndFiles()
        {
            var provider = Provider(Connection());
            string bucket = NewBucket(provider);
            string bucketID = provider.GetChildNodeIDs(provider.RootNodeID, FileSystemChildNodeRetrievalOptions.Default).Single(id => id.EndsWith(bucket));
            Assert.True(provider.IsBucketID(bucketID));

            var children = provider.GetChildNodes(bucketID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Default).ToList();
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt", "d", "e" }, children.Select(n => n.Name).OrderBy(n => n));
            Assert.All(children.Where(n => n.Name.Length == 1), n => Assert.Equal(FileSystemNodeType.Container, n.NodeType));
            var a = children.Single(n => n.Name == "a.txt");
            Assert.Equal(("/" + bucket + "/a.txt", 13L), (a.Path, a.Size.Value));
            Assert.Equal(bucketID, provider.GetParentNodeID(a.ID));

            var e = children.Single(n => n.Name == "e");
            var all = provider.GetChildNodes(e.ID, new FileSystemChildNodeRetrievalOptions { RetrievalMode = FileSystemChildNodeRetrievalMode.AllChildren }, FileSystemNodeProperties.Default);
            Assert.Equal(new[] { "/" + bucket + "/e/f", "/" + bucket + "/e/f/y.txt" }, all.Select(n => n.Path));

            var node = provider.GetNodeByID(bucketID, FileSystemNodeProperties.Default, GoogleFileSystemNodeProperties.BucketLocation | GoogleFileSystemNodeProperties.BucketStorageClass);
            Assert.Equal((GoogleBucketLocation.EU, GoogleStorageClass.DurableReducedAvailability), (node.BucketLocation.Location, node.BucketStorageClass.StorageClass));
            Assert.False(provider.DoesNodeExist(provider.GetNodeIDFromPath("/" + bucket + "/nothing.txt", FileSystemNodeType.File)));
            var ids = new[] { "a.txt", "b.txt", "nothing.txt", "c.txt" }.Select(n => "F:" + bucket + "/" + n).ToArray();
            Assert.Equal(new[] { ids[0], ids[1], ids[3] }, provider.GetExistingNodeIDs(ids).OrderBy(id => id));
        }

        // Runs a bulk operation to its end; fails on any error.
        void Run(IFileBulkOperationPreparationAgent builder) => composition.Resolve<IFileBulkOperationsService>().RunToCompletion(builder);

        UniformBulkCopyOrMoveParameters CopyOrMove(UniformBulkOperationType type, IProject from, string fromBase, IProject to, string toBase, params string[] sources) => new UniformBulkCopyOrMoveParameters
        {
            OperationType = type,
            SourceProject = from,
            TargetProject = to,
            SourceFilesNodeIDsHint = sources,
            SourceBaseContainerNodeID = fromBase,
            TargetBaseContainerNodeID = toBase,
            ValidateSourceItemsBaseContainer = true
        };

        IFileBulkOperationsService Bulk => composition.Resolve<IFileBulkOperationsService>();

        IProject LocalDisk => composition.Resolve<ILocalFileSystemService>().GetProvider().Project;

        // A folder of the bucket copied to the local disk by JalvaDor.Core's file operations.
        [Fact]
        public void DownloadFolderToLocalDisk()
        {
            var project = Connection();
            var provider = Provider(project);
            string bucket = NewBucket(provider);
            Run(Bulk.GetUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Copy, project, "D:" + bucket, LocalDisk, root, "D:" + bucket + "/e")));
            Assert.Equal("text of e/f/y.txt", File.ReadAllText(Path.Combine(root, "e", "f", "y.txt")));
        }

        // A local file uploaded (resumable upload, content type from its name), then copied inside the bucket on the server.
        [Fact]
        public void UploadFromLocalDiskThenCopyInsideTheBucket()
        {
            var project = Connection();
            var provider = Provider(project);
            string bucket = NewBucket(provider);
            File.WriteAllText(Path.Combine(root, "up.html"), "<p>uploaded</p>");
            Run(Bulk.GetUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Copy, LocalDisk, root, project, "D:" + bucket + "/d", Path.Combine(root, "up.html"))));
            var uploaded = provider.GetNodeByID("F:" + bucket + "/d/up.html", FileSystemNodeProperties.Default | FileSystemNodeProperties.ContentType);
            Assert.Equal((15L, "text/html"), (uploaded.Size.Value, uploaded.ContentType));

            Run(Bulk.GetUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Copy, project, "D:" + bucket + "/d", project, "D:" + bucket + "/e", "F:" + bucket + "/d/up.html")));
            var target = new MemoryStream();
            provider.GetObjectReference("F:" + bucket + "/e/up.html").DownloadToStream(target);
            Assert.Equal("<p>uploaded</p>", Encoding.UTF8.GetString(target.ToArray()));
        }

        // Moves: a local file up into a folder of the bucket, and an object down to the local disk; each source goes.
        [Fact]
        public void MoveToAndFromLocalDisk()
        {
            var project = Connection();
            var provider = Provider(project);
            string bucket = NewBucket(provider);
            File.WriteAllText(Path.Combine(root, "m.txt"), "moved up");
            Run(Bulk.GetUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Move, LocalDisk, root, project, "D:" + bucket + "/e", Path.Combine(root, "m.txt"))));
            Assert.False(File.Exists(Path.Combine(root, "m.txt")));
            Assert.True(provider.DoesNodeExist("F:" + bucket + "/e/m.txt"));

            Run(Bulk.GetUniformCopyOrMoveFileListBuilder(CopyOrMove(UniformBulkOperationType.Move, project, "D:" + bucket, LocalDisk, root, "F:" + bucket + "/a.txt")));
            Assert.Equal("text of a.txt", File.ReadAllText(Path.Combine(root, "a.txt")));
            Assert.False(provider.DoesNodeExist("F:" + bucket + "/a.txt"));
        }

        // Properties: the content type and an object's ACL saved through the host's saving provider for the connection;
        // cache control and metadata through the client (a copy onto itself that replaces them); all read back by the
        // provider's nodes (storage class and location: see the browsing test).
        [Fact]
        public void PropertiesAreSavedAndRead()
        {
            var project = Connection();
            var provider = Provider(project);
            string bucket = NewBucket(provider), b = "F:" + bucket + "/b.txt";
            var acls = composition.Resolve<IGoogleAclService>();
            var changes = new[]
            {
                new FilePropertyChangeInfo { FileNodeID = b, ChangeType = FilePropertyChangeTypes.ContentType, NewValue = "text/csv" },
                new FilePropertyChangeInfo { FileNodeID = b, ChangeType = FilePropertyChangeTypes.CacheControl, NewValue = "no-cache" },
                new FilePropertyChangeInfo { FileNodeID = b, ChangeType = SecurityPropertyChangeInfo.SECURITY_CHANGE_RECURSIVE_ACL_ADD, NewValue = acls.Normalize(acls.MakePubliclyReadable(acls.GetAclAsync(project, b, false).Result, true)) },
            };
            Assert.True(composition.ResolveAll<IFilePropertySavingProviderFactory>().Any(f => f.TryGetProvider(project, null, out var saver) && saver.SaveChangesAsync(changes, null).Wait(30000)));
            Assert.True(acls.IsPubliclyReadable(acls.GetAclAsync(project, b, false).Result));

            var obj = provider.GetObjectReferenceFromServerAsync(b).Result;
            obj.Metadata["Owner"] = "jd";
            obj.SetPropertiesAsync().Wait();

            var node = provider.GetNodeByID(b, FileSystemNodeProperties.Default | FileSystemNodeProperties.ContentType | FileSystemNodeProperties.CacheControl);
            Assert.Equal(("text/csv", "no-cache", 13L), (node.ContentType, node.CacheControl, node.Size.Value));
            Assert.Equal("jd", provider.GetObjectReferenceFromServerAsync(b).Result.Metadata["Owner"]);
        }

        // Create a folder (its marker object) and a bucket; rename a file (server-side copy, then delete the source), a folder
        // and a bucket.
        [Fact]
        public void CreateAndRename()
        {
            var project = Connection();
            var provider = Provider(project);
            string bucket = NewBucket(provider);

            Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = project, ParentFileNodeID = "D:" + bucket, DirectoryFileNodeID = "D:" + bucket + "/made" }));
            Assert.True(provider.DoesNodeExist("D:" + bucket + "/made"));
            Assert.True(provider.GetDirectoryReference("D:" + bucket + "/made").Exists());
            string newBucket = "n" + bucket.Substring(1);
            Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = project, ParentFileNodeID = "", DirectoryFileNodeID = "D:" + newBucket }));
            Assert.Contains("D:" + newBucket, provider.GetChildNodeIDs("", null));

            Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = project, SourceFileNodeID = "F:" + bucket + "/d/x.txt", TargetFileNodeID = "F:" + bucket + "/d/z.txt" }));
            Assert.Equal(new[] { "d/", "d/z.txt" }, provider.AquireClient().GetBucketReference(bucket).ListObjects("d/", true).OfType<CloudObject>().Select(o => o.Key));

            // a folder: its objects and its marker move under the new name
            Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = project, SourceFileNodeID = "D:" + bucket + "/d", TargetFileNodeID = "D:" + bucket + "/g" }));
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt", "e/f/y.txt", "g/", "g/z.txt", "made/" }, provider.AquireClient().GetBucketReference(bucket).ListObjects(null, true).OfType<CloudObject>().Select(o => o.Key));

            // a bucket: its objects move to a new bucket and the old one goes, the deepest folder markers first
            string renamed = "r" + bucket.Substring(1);
            Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = project, SourceFileNodeID = "D:" + bucket, TargetFileNodeID = "D:" + renamed }));
            Assert.False(provider.DoesNodeExist("D:" + bucket));
            var keys = provider.AquireClient().GetBucketReference(renamed).ListObjects(null, true).OfType<CloudObject>().Select(o => o.Key).ToArray();
            Assert.Contains("e/f/y.txt", keys);
            Assert.Contains("g/z.txt", keys);
        }

        // Delete a file and two folders with what they hold (their markers too), then a whole bucket with its objects.
        [Fact]
        public void DeleteFilesFoldersAndBuckets()
        {
            var project = Connection();
            var provider = Provider(project);
            string bucket = NewBucket(provider);
            Run(Bulk.GetDeletionFileListBuilder(new DeletionFileListBuilderParameters { Project = project, FilesNodeIDs = new[] { "F:" + bucket + "/a.txt", "D:" + bucket + "/d", "D:" + bucket + "/e" } }));
            Assert.Equal(new[] { "b.txt", "c.txt" }, provider.AquireClient().GetBucketReference(bucket).ListObjects(null, true).OfType<CloudObject>().Select(o => o.Key));

            Run(Bulk.GetDeletionFileListBuilder(new DeletionFileListBuilderParameters { Project = project, FilesNodeIDs = new[] { "D:" + bucket } }));
            Assert.False(provider.DoesNodeExist("D:" + bucket));
        }

        // An object made public through the ACL service gets a plain public link; a private one a signed link that
        // opens without credentials; the bucket's CORS rules are saved and read back.
        [Fact]
        public void AclPublicAndSignedLinksAndCors()
        {
            var project = Connection();
            var provider = Provider(project);
            string bucket = NewBucket(provider);
            var acls = composition.Resolve<IGoogleAclService>();
            var links = composition.Resolve<IGooglePublicLinkService>();
            string b = "F:" + bucket + "/b.txt", c = "F:" + bucket + "/c.txt";

            var acl = acls.GetAclAsync(project, b, false).Result;
            Assert.False(acls.IsPubliclyReadable(acl));
            acls.SetAclAsync(project, b, acls.Normalize(acls.MakePubliclyReadable(acl, true)), false).Wait();
            Assert.True(acls.IsPubliclyReadable(acls.GetAclAsync(project, b, false).Result));
            Assert.Null(acls.ValidateAclScopeId("someone@example.com")); // a grantee's e-mail address, no category given
            var anonymous = new System.Net.WebClient();
            string publicLink = links.GetPublicLinkAsync(new GooglePublicLinkRetrievalConfiguration { Project = project, FileSystemNodeID = b, Mode = GooglePublicLinkRetrievalMode.Auto }).Result;
            Assert.Equal(server.Endpoint.AbsoluteUri + bucket + "/b.txt", publicLink);
            Assert.Equal("text of b.txt", anonymous.DownloadString(publicLink));

            string signedLink = links.GetPublicLinkAsync(new GooglePublicLinkRetrievalConfiguration { Project = project, FileSystemNodeID = c, Mode = GooglePublicLinkRetrievalMode.Auto }).Result;
            Assert.Contains("Signature=", signedLink);
            Assert.Equal("text of c.txt", anonymous.DownloadString(signedLink));

            var cors = composition.Resolve<IGoogleCorsService>();
            cors.SetCorsAsync(provider, "D:" + bucket, new CorsConfiguration { Entries = new List<CorsEntry> { new CorsEntry { Value = "https://a.example", Methods = CorsMethods.Get | CorsMethods.Put } } }).Wait();
            var read = cors.GetCorsAsync(provider, "D:" + bucket).Result.Entries.Single();
            Assert.Equal(("https://a.example", CorsMethods.Get | CorsMethods.Put), (read.Value, read.Methods));
        }

        // OAuth2 (DotNetOpenAuth is a plain stand-in here): the sign-in window is given Google's authorization page for
        // the client, out of band; a permission the user refused on that page ends in the service's own message.
        [Fact]
        public void OAuthSignInRefusedOnThePage()
        {
            GoogleOAuthUserAuthorizationRequestParameters shown = null;
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IGoogleOAuthUserAuthorizationRequestUIService>((method, args) =>
            {
                shown = (GoogleOAuthUserAuthorizationRequestParameters)args[0];
                shown.DocumentTitle = "Denied";
                shown.DocumentContent = "error=access_denied";
                return null;
            }));
            var client = new NativeApplicationClient(NativeApplicationClient.GoogleAuthenticationServer, "jd-client", "jd-secret");
            var refused = Assert.Throws<NoRetryException>(() => composition.Resolve<IGoogleOAuthService>().GetAuthorization(client));
            Assert.Equal("The permission to access Google Cloud Storage was not granted.", refused.Message);
            Assert.StartsWith("https://accounts.google.com/o/oauth2/auth?response_type=code&client_id=jd-client&redirect_uri=urn%3Aietf%3Awg%3Aoauth%3A2.0%3Aoob&scope=", shown.RequestUri.AbsoluteUri);
        }

        // An OAuth2 connection's request opens the sign-in window once: a refused sign-in is not retried.
        [Fact]
        public void OAuthSignInRefusedIsNotAskedAgain()
        {
            int shown = 0;
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IGoogleOAuthUserAuthorizationRequestUIService>((method, args) =>
            {
                shown++;
                ((GoogleOAuthUserAuthorizationRequestParameters)args[0]).DocumentContent = "error=access_denied";
                return null;
            }));
            var project = Connection(change: d => { d.Authentication = GoogleAuthenticationType.OAuth2; d.ClientID = "jd-refused"; d.ClientSecret = "jd-secret"; });
            var refused = Assert.ThrowsAny<Exception>(() => Connections.Test(project));
            Assert.Equal("The permission to access Google Cloud Storage was not granted.", refused.Message);
            Assert.Equal(1, shown);
        }

        // The Cloud Explorer nodes of a connection: the connection node with its storage node, registered with the
        // Cloud Explorer when the UI is added (the window services are answered by the test).
        [Fact]
        public void CloudExplorerNodesOfAConnection()
        {
            var added = new List<string>();
            object Ui(string method, object[] args) { added.Add(method); return null; }
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IToolWindowsService>(Ui));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<ICloudExplorerService>(Ui));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IShellService>(Ui));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IFileManagementUIService>(Ui));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IGoogleCloudConnectionUIService>(Ui));
            var project = Connection();
            project.Name = "My GCS";

            ICloudUIProvider provider = null;
            Assert.Single(composition.ResolveAll<ICloudUIProviderFactory>(), f => f.TryGetProvider(project, out provider));
            provider.AddUI(null);
            Assert.Contains("AddNodeProvider", added);

            var nodes = provider.CloudExplorerNodeProvider;
            var root = nodes.ProviderNode;
            Assert.Equal("My GCS", root.Name);
            var storage = nodes.GetNodeByID(nodes.GetChildNodeIDs(root.ID).Single());
            Assert.Equal(("Cloud Storage", CloudExplorerNodeType.Connection, CloudExplorerNodeType.Other), (storage.Name, root.Type, storage.Type));
            Assert.Empty(nodes.GetChildNodeIDs(storage.ID));
        }
    }
}