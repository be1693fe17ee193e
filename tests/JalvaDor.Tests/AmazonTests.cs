using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Amazon.S3;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.BucketAccess;
using JalvaDor.Amazon.Contracts.BucketSettings;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Amazon.Contracts.Cors;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.FileSystem.BucketVersioning;
using JalvaDor.Amazon.Contracts.PublicLink;
using JalvaDor.Amazon.Contracts.Versioning;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Amazon.Contracts.Versioning.UI;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.BulkOperations;
using JalvaDor.Contracts.Files.BulkOperations.CreateDirectory;
using JalvaDor.Contracts.Files.BulkOperations.Delete;
using JalvaDor.Contracts.Files.BulkOperations.Rename;
using JalvaDor.Contracts.Files.Cors;
using JalvaDor.Contracts.Files.FileSystem.UI.Properties.Saving;
using JalvaDor.Contracts.Files.BulkOperations.UniformCopyOrMove;
using JalvaDor.Contracts.Files.FileSystem.ContextInfo;
using JalvaDor.Contracts.Files.FileSystem.Local;
using JalvaDor.Contracts.Files.Operations;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Files.FileSystem.UI;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.Menu;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Core;
using Xunit;

namespace JalvaDor.Tests
{
    // moto's S3 server on 127.0.0.1 and a free port, for the tests of one class; stopped after them.
    public sealed class MotoServer : IDisposable
    {
        readonly Process process;
        public string Url { get; }

        public MotoServer()
        {
            ServicePointManager.MaxServicePointIdleTime = 1000; // see AzuriteServer
            var port = TestHost.FreePort();
            Url = "http://127.0.0.1:" + port;

            var shim = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", ".pyenv/shims/moto_server");
            process = Process.Start(new ProcessStartInfo(File.Exists(shim) ? shim : "moto_server", "-H 127.0.0.1 -p " + port)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            });
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            TestHost.WaitForPort(port, process);
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
            process.Dispose();
        }
    }

    // The images the provider asks of the Amazon window part (003, WPF), answered by the tests.
    [Export(typeof(IAmazonFileSystemUIService))]
    [Export(typeof(IAmazonFileVersioningUIService))]
    public sealed class AmazonTestImages : IAmazonFileSystemUIService, IAmazonFileVersioningUIService
    {
        public object BucketSmallImage => "bucket";
        public object BucketLargeImage => "bucket";
        public object ShowDeletedObjectsButtonImage => "deleted";
        public void ShowFileVersioningUI(AmazonFileVersioningUIConfiguration configuration) { }
        public void ShowRestoreDeletedFilesUI(AmazonRestoreDeletedFilesUIConfiguration configuration) { }
        public object GetDeletedFileImageByExtension(string extension, bool smallImage) => "deleted file";
        public object GetDeletedDirectoryImage(bool smallImage) => "deleted folder";
    }

    // An S3 connection against moto, through the services as ChassisService composes them.
    public sealed class AmazonTests : IClassFixture<MotoServer>, IDisposable
    {
        readonly MotoServer moto;
        readonly ChassisService chassis = TestHost.Compose();
        readonly IComponentCompositionService composition;
        readonly IAmazonConnectionService connections;
        readonly IProject project;
        readonly string bucket = "b" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public AmazonTests(MotoServer moto)
        {
            this.moto = moto;
            composition = chassis.ComponentCompositionService;
            connections = composition.Resolve<IAmazonConnectionService>();
            project = composition.NewProject();
            project.SetProperty("JalvaDor.ProjectType", "JalvaDor.Amazon.Project");
            project.SetProperty("ConnectionString", connections.MakeConnectionString(new AmazonConnectionData
            {
                AccessKey = "test", SecretAccessKey = "test", ServiceUrl = moto.Url
            }));
        }

        public void Dispose() => chassis.Dispose();

        IAmazonFileSystemProvider Provider => composition.Resolve<IAmazonFileSystemService>().GetProvider(project);

        IAmazonS3 S3 => Provider.AquireClient();

        void Put(string key, string text, string bucketName = null) =>
            S3.PutObject(new PutObjectRequest { BucketName = bucketName ?? bucket, Key = key, ContentBody = text });

        string Read(string key, string bucketName = null)
        {
            using (var response = S3.GetObject(bucketName ?? bucket, key))
            using (var reader = new StreamReader(response.ResponseStream))
                return reader.ReadToEnd();
        }

        IFileBulkOperationsService Bulk => composition.Resolve<IFileBulkOperationsService>();

        // Runs preparation and operation to the end; a question or an error stops it.
        FileBulkOperationControllerStopEventArgs Run(IFileBulkOperationPreparationAgent builder)
        {
            var controller = Bulk.GetBulkOperationController(builder);
            var stopped = new System.Threading.Tasks.TaskCompletionSource<FileBulkOperationControllerStopEventArgs>();
            controller.PhaseChanging += (s, e) =>
            {
                if (e.NewPhase != FileBulkOperationControllerPhases.Operation)
                    return;
                var agent = controller.GetOperationAgent();
                agent.FileAlreadyExists += (s2, e2) => e2.Resolution = FileBulkOperationFileAlreadyExistsResolution.Cancel;
                agent.ErrorOccured += (s2, e2) => e2.Resolution = FileBulkOperationErrorResolution.Cancel;
            };
            controller.Stopped += (s, e) => stopped.TrySetResult(e);
            controller.Start();
            Assert.True(stopped.Task.Wait(TimeSpan.FromSeconds(60)), "the operation did not stop");
            return stopped.Task.Result;
        }

        // Runs one file operation through the agent that IFileOperationsService hands out, to its stop.
        FileOperationStopEventArgs RunSingle(FileOperationParameters parameters)
        {
            var agent = composition.Resolve<IFileOperationsService>().GetFileOperationAgent(parameters);
            var stopped = new System.Threading.Tasks.TaskCompletionSource<FileOperationStopEventArgs>();
            agent.Stopped += (s, e) => stopped.TrySetResult(e);
            agent.Start();
            Assert.True(stopped.Task.Wait(TimeSpan.FromSeconds(30)));
            return stopped.Task.Result;
        }

        FileOperationLocation At(string path) => new FileOperationLocation { Project = project, FileSystemNodeID = Provider.GetNodeIDFromPath(path, FileSystemNodeType.File) };

        static readonly FileSystemNodeProperties NameAndType = FileSystemNodeProperties.ID | FileSystemNodeProperties.Name | FileSystemNodeProperties.Type | FileSystemNodeProperties.Path;

        string[] Children(string id, FileSystemChildNodeRetrievalMode mode = FileSystemChildNodeRetrievalMode.DirectChildrenOnly) =>
            Provider.GetChildNodes(id, new FileSystemChildNodeRetrievalOptions { RetrievalMode = mode }, NameAndType)
                .Select(n => (n.NodeType == FileSystemNodeType.Container ? "+" : "") + n.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray();

        [Fact]
        public void ConnectionIsSavedInTheProjectAndTestedByListingTheBuckets()
        {
            var data = connections.GetConnectionData(project);
            Assert.Equal(("test", "test", false, moto.Url), (data.AccessKey, data.SecretAccessKey, data.UseSsl, data.ServiceUrl));

            S3.PutBucket(bucket);
            connections.Test(project);

            // Edited: the connection's provider is made again with the new keys; a server that is not there fails the test.
            project.SetProperty("ConnectionString", connections.MakeConnectionString(new AmazonConnectionData { AccessKey = "a", SecretAccessKey = "b", ServiceUrl = "http://127.0.0.1:1" }));
            Assert.ThrowsAny<Exception>(() => connections.Test(project));
        }

        [Fact]
        public void BrowseBucketsFoldersAndFiles()
        {
            S3.PutBucket(bucket);
            Put("top.txt", "t");
            Put("docs/a.txt", "a");
            Put("docs/deep/b.txt", "b");

            var root = Provider.RootNodeID;
            Assert.Contains("+" + bucket, Children(root));
            var bucketID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container);
            Assert.Equal(new[] { "+docs", "top.txt" }, Children(bucketID));
            var docs = Provider.GetNodeIDFromPath(bucket + "/docs", FileSystemNodeType.Container);
            Assert.Equal(new[] { "+deep", "a.txt" }, Children(docs));
            Assert.Equal(bucketID, Provider.GetParentNodeID(docs));

            var file = Provider.GetNodeByID(Provider.GetNodeIDFromPath(bucket + "/docs/a.txt", FileSystemNodeType.File), FileSystemNodeProperties.Size | NameAndType);
            Assert.Equal(("a.txt", 1L), (file.Name, file.Size));
            Assert.Equal(docs, Provider.GetParentNodeID(file.ID));
            Assert.True(Provider.DoesNodeExist(docs));
            Assert.False(Provider.DoesNodeExist(Provider.GetNodeIDFromPath(bucket + "/none", FileSystemNodeType.Container)));
        }

        // Downloaded in 512 KiB ranged blocks: the blocks join up to the object, also across block borders.
        [Fact]
        public void ReadFileInBlocks()
        {
            S3.PutBucket(bucket);
            var data = Enumerable.Range(0, 1200 * 1024).Select(i => (byte)(i * 7 % 251)).ToArray();
            S3.PutObject(new PutObjectRequest { BucketName = bucket, Key = "big.bin", InputStream = new MemoryStream(data) });

            var id = Provider.GetNodeIDFromPath(bucket + "/big.bin", FileSystemNodeType.File);
            Assert.Equal(data.Length, Provider.GetFileReadingSupportInfoAsync(id).Result.FileSize);
            using (var stream = Provider.OpenFileForReadingAsync(new FileReadingParameters { FileNodeID = id }).Result)
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy, 100000);
                Assert.Equal(data, copy.ToArray());
            }
        }

        // Copied to the local disk through JalvaDor.Core's bulk copy (its generic copy agent reads through the provider).
        [Fact]
        public void CopyFolderToTheLocalDisk()
        {
            S3.PutBucket(bucket);
            Put("docs/a.txt", "a");
            Put("docs/deep/b.txt", "b");
            var target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jd-s3-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var local = composition.Resolve<ILocalFileSystemService>().GetProvider();
                var e = Run(Bulk.GetDefaultUniformCopyOrMoveFileListBuilder(new UniformBulkCopyOrMoveParameters
                {
                    OperationType = UniformBulkOperationType.Copy,
                    SourceProject = project,
                    TargetProject = local.Project,
                    SourceFilesNodeIDsHint = new[] { Provider.GetNodeIDFromPath(bucket + "/docs", FileSystemNodeType.Container) },
                    SourceBaseContainerNodeID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container),
                    TargetBaseContainerNodeID = target
                }));

                Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
                Assert.Equal("a", File.ReadAllText(Path.Combine(target, "docs", "a.txt")));
                Assert.Equal("b", File.ReadAllText(Path.Combine(target, "docs", "deep", "b.txt")));
            }
            finally
            {
                Directory.Delete(target, true);
            }
        }

        // A listing longer than one page (1000 keys) comes in full, with and without the delimiter.
        [Fact]
        public void LongListingComesInPages()
        {
            S3.PutBucket(bucket);
            System.Threading.Tasks.Parallel.For(0, 1005, new System.Threading.Tasks.ParallelOptions { MaxDegreeOfParallelism = 8 }, i => Put("many/" + i.ToString("D4") + ".txt", ""));
            var many = Provider.GetNodeIDFromPath(bucket + "/many", FileSystemNodeType.Container);

            foreach (var mode in new[] { FileSystemChildNodeRetrievalMode.DirectChildrenOnly, FileSystemChildNodeRetrievalMode.AllChildren })
            {
                var listing = System.Threading.Tasks.Task.Run(() => Children(many, mode));
                Assert.True(listing.Wait(TimeSpan.FromSeconds(60)), mode + " listing did not end");
                Assert.Equal(1005, listing.Result.Length);
            }
        }

        // A versioned bucket: an object's versions; a deleted object restored.
        [Fact]
        public void VersionsAndDeletedObjectsRestored()
        {
            S3.PutBucket(bucket);
            S3.PutBucketVersioning(new PutBucketVersioningRequest { BucketName = bucket, VersioningConfig = new S3BucketVersioningConfig { Status = VersionStatus.Enabled } });
            Put("a.txt", "1");
            Put("a.txt", "2");
            Put("gone.txt", "g");
            S3.DeleteObject(bucket, "gone.txt");
            Put("gone.txt.old", "o");
            S3.DeleteObject(bucket, "gone.txt.old");

            var bucketID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container);
            Assert.Equal(AmazonBucketVersioningStatus.Enabled, composition.Resolve<IAmazonFileVersioningService>().GetBucketVersioning(project, bucketID).Status);
            var versions = Provider.GetFileVersions(Provider.GetNodeIDFromPath(bucket + "/a.txt", FileSystemNodeType.File)).ToArray();
            Assert.Equal(2, versions.Length);
            Assert.Equal(1, versions.Select(v => Provider.GetObjectName(v.ID)).Count(n => n.IsLatestVersion));

            // (The listing with deleted objects reads the versions in S3's order, each key's latest first; moto lists
            // the delete markers after all versions, so that listing is not checked here.)
            Assert.Equal(new[] { "a.txt" }, Children(bucketID));
            var gone = Provider.GetNodeIDFromPath(bucket + "/gone.txt", FileSystemNodeType.File);
            composition.Resolve<IAmazonFileVersioningService>().RestoreDeletedFiles(new AmazonRestoreDeletedFilesConfiguration { Project = project, FileSystemNodeIDs = new[] { gone } });
            Assert.Equal(new[] { "a.txt", "gone.txt" }, Children(bucketID));
            Assert.Equal("g", Read("gone.txt"));

            // All versions of one object go; an object whose key only starts with its key stays.
            Put("a.txt.bak", "b");
            composition.Resolve<IAmazonS3Helper>().DeleteAllVersions(S3, bucket, "a.txt");
            Assert.Equal("b", Read("a.txt.bak"));
        }

        // Bucket properties: location, versioning, the public-read policy set and taken off, the default storage class and encryption kept in the bucket.
        [Fact]
        public void BucketPropertiesReadAndSaved()
        {
            S3.PutBucket(bucket);
            var bucketID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container);
            var node = Provider.GetNodeByID(bucketID, FileSystemNodeProperties.ID | FileSystemNodeProperties.Name, AmazonFileSystemNodeProperties.BucketLocation | AmazonFileSystemNodeProperties.BucketVersioning);
            Assert.Equal("us-east-1", node.BucketLocation.Locality);
            Assert.Equal(AmazonBucketVersioningStatus.Off, node.BucketVersioning.Status);

            var access = composition.Resolve<IAmazonBucketAccessService>();
            access.SetBucketAccessLevelAsync(project, bucketID, AmazonPublicBucketAccessLevel.Public).Wait();
            Assert.Equal(AmazonPublicBucketAccessLevel.Public, access.GetBucketAccessLevelAsync(project, node, false).Result);
            access.SetBucketAccessLevelAsync(project, bucketID, AmazonPublicBucketAccessLevel.Private).Wait();
            Assert.Equal(AmazonPublicBucketAccessLevel.Private, access.GetBucketAccessLevelAsync(project, node, false).Result);

            var settings = composition.Resolve<IAmazonBucketSettingsService>();
            Assert.Equal(AmazonStorageClass.Standard, settings.GetBucketSettingsAsync(project, bucketID, false).Result.DefaultStorageClass);
            settings.SetBucketSettingsAsync(project, bucketID, new AmazonBucketSettings { DefaultStorageClass = AmazonStorageClass.ReducedRedundancy, DefaultServerSideEncryptionMethod = AmazonServerSideEncryptionMethod.Aes256 }).Wait();
            var saved = settings.GetBucketSettingsAsync(project, bucketID, false).Result;
            Assert.Equal((AmazonStorageClass.ReducedRedundancy, AmazonServerSideEncryptionMethod.Aes256), (saved.DefaultStorageClass, saved.DefaultServerSideEncryptionMethod));
        }

        // Object properties: content type, ETag, storage class and server-side encryption as the server keeps them.
        [Fact]
        public void ObjectPropertiesRead()
        {
            S3.PutBucket(bucket);
            S3.PutObject(new PutObjectRequest { BucketName = bucket, Key = "p.html", ContentBody = "<p/>", ContentType = "text/html", StorageClass = S3StorageClass.ReducedRedundancy, ServerSideEncryptionMethod = ServerSideEncryptionMethod.AES256 });
            var node = Provider.GetNodeByID(Provider.GetNodeIDFromPath(bucket + "/p.html", FileSystemNodeType.File), FileSystemNodeProperties.ContentType | FileSystemNodeProperties.Size,
                AmazonFileSystemNodeProperties.ETag | AmazonFileSystemNodeProperties.StorageClass | AmazonFileSystemNodeProperties.ServerSideEncryptionMethod);
            Assert.Equal(("text/html", 4L), (node.ContentType, node.Size));
            Assert.Equal(AmazonStorageClass.ReducedRedundancy, node.StorageClass);
            Assert.Equal(AmazonServerSideEncryptionMethod.Aes256, node.ServerSideEncryptionMethod);
            Assert.False(string.IsNullOrEmpty(node.ETag));
        }

        UniformBulkCopyOrMoveParameters BetweenBuckets(UniformBulkOperationType type, string other, params string[] keys) => new UniformBulkCopyOrMoveParameters
        {
            OperationType = type,
            SourceProject = project,
            TargetProject = project,
            SourceFilesNodeIDsHint = keys.Select(k => Provider.GetNodeIDFromPath(bucket + "/" + k, FileSystemNodeType.File)).ToArray(),
            SourceBaseContainerNodeID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container),
            TargetBaseContainerNodeID = Provider.GetNodeIDFromPath(other, FileSystemNodeType.Container)
        };

        // Copy and move between two buckets through JalvaDor.Core's bulk operations and the provider's copy agent (CopyObject on the server).
        [Fact]
        public void CopyAndMoveBetweenBuckets()
        {
            var other = bucket + "-2";
            S3.PutBucket(bucket);
            S3.PutBucket(other);
            Put("c.txt", "c");
            Put("m.txt", "m");

            Assert.Equal(FileBulkOperationControllerStopReason.Completed, Run(Bulk.GetUniformCopyOrMoveFileListBuilder(BetweenBuckets(UniformBulkOperationType.Copy, other, "c.txt"))).Reason);
            Assert.Equal(("c", "c"), (Read("c.txt"), Read("c.txt", other)));

            // A copy that fails takes back only what it wrote: the target's own file stays.
            var failed = RunSingle(new FileOperationParameters { OperationType = FileOperationType.Copy, SourceLocation = At(bucket + "/missing.txt"), TargetLocation = At(other + "/c.txt") });
            Assert.Equal(FileOperationStopReason.Failure, failed.Reason);
            Assert.Equal("c", Read("c.txt", other));

            Assert.Equal(FileBulkOperationControllerStopReason.Completed, Run(Bulk.GetUniformCopyOrMoveFileListBuilder(BetweenBuckets(UniformBulkOperationType.Move, other, "m.txt"))).Reason);
            Assert.Equal("m", Read("m.txt", other));
            Assert.False(Provider.DoesNodeExist(Provider.GetNodeIDFromPath(bucket + "/m.txt", FileSystemNodeType.File)));
        }

        // Deleting an object, and a bucket with its objects, through JalvaDor.Core's file operations and the provider's delete agent.
        [Fact]
        public void DeleteObjectAndBucketWithContents()
        {
            S3.PutBucket(bucket);
            Put("x.txt", "x");
            Put("docs/y.txt", "y");
            void Delete(string id) => Assert.Equal(FileOperationStopReason.Success, RunSingle(new FileOperationParameters
            {
                OperationType = FileOperationType.Delete,
                Mode = FileOperationMode.Single,
                SourceLocation = new FileOperationLocation { Project = project, FileSystemNodeID = id }
            }).Reason);

            Delete(Provider.GetNodeIDFromPath(bucket + "/x.txt", FileSystemNodeType.File));
            Assert.Equal(new[] { "+docs" }, Children(Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container)));
            Delete(Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container));
            Assert.DoesNotContain("+" + bucket, Children(Provider.RootNodeID));
        }

        // Deleting a folder through JalvaDor.Core's bulk operations: the provider's own deletion plan takes its
        // contents, sub-folders and folder markers with it.
        [Fact]
        public void DeleteFolderWithContents()
        {
            S3.PutBucket(bucket);
            foreach (var key in new[] { "docs/", "docs/y.txt", "docs/sub/", "docs/sub/z.txt", "keep.txt" })
                Put(key, key);
            var bucketID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container);
            var builder = Bulk.GetDeletionFileListBuilder(new DeletionFileListBuilderParameters { Project = project, FilesNodeIDs = new[] { Provider.GetNodeIDFromPath(bucket + "/docs", FileSystemNodeType.Container) } });
            Assert.Equal(FileBulkOperationControllerStopReason.Completed, Run(builder).Reason);
            Assert.Equal(new[] { "keep.txt" }, S3.ListObjects(bucket).S3Objects.Select(o => o.Key));
            Assert.Equal(new[] { "keep.txt" }, Children(bucketID));
        }

        // Renaming a folder (a prefix) through the host's rename plan: its objects move, the old folder and its marker go;
        // an empty folder, renamed or inside the renamed one, is kept under its new name.
        [Fact]
        public void RenameFolder()
        {
            S3.PutBucket(bucket);
            foreach (var key in new[] { "docs/", "docs/y.txt", "docs/sub/z.txt", "docs/empty/", "blank/" })
                Put(key, key);
            Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters { Project = project, SourceFileNodeID = Provider.GetNodeIDFromPath(bucket + "/blank", FileSystemNodeType.Container), TargetFileNodeID = Provider.GetNodeIDFromPath(bucket + "/blank2", FileSystemNodeType.Container) }));
            var e = Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters
            {
                Project = project,
                SourceFileNodeID = Provider.GetNodeIDFromPath(bucket + "/docs", FileSystemNodeType.Container),
                TargetFileNodeID = Provider.GetNodeIDFromPath(bucket + "/papers", FileSystemNodeType.Container)
            }));
            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.Equal(new[] { "blank2/", "papers/empty/", "papers/sub/z.txt", "papers/y.txt" }, S3.ListObjects(bucket).S3Objects.Select(o => o.Key));
            Assert.Equal(new[] { "+blank2", "+papers" }, Children(Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container)));
        }

        // Properties saved through the host's saving provider for the connection: content type, storage class and
        // encryption (each copied in place on the server), versioning, the bucket's access level and its CORS rules.
        [Fact]
        public void PropertiesAndCorsSaved()
        {
            S3.PutBucket(bucket);
            Put("p.txt", "p");
            var bucketID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container);
            var file = Provider.GetNodeIDFromPath(bucket + "/p.txt", FileSystemNodeType.File);
            var cors = new CorsConfiguration { Entries = new List<CorsEntry> { new CorsEntry { Value = "https://a.example", Methods = CorsMethods.Get | CorsMethods.Put }, new CorsEntry { Value = "https://b.example", Methods = CorsMethods.Get | CorsMethods.Put } } };
            var changes = new[]
            {
                new FilePropertyChangeInfo { FileNodeID = file, ChangeType = FilePropertyChangeTypes.ContentType, NewValue = "text/csv" },
                new FilePropertyChangeInfo { FileNodeID = file, ChangeType = FilePropertyChangeTypes.StorageClass, NewValue = AmazonStorageClass.ReducedRedundancy },
                new FilePropertyChangeInfo { FileNodeID = file, ChangeType = FilePropertyChangeTypes.ServerSideEncryption, NewValue = AmazonServerSideEncryptionMethod.Aes256 },
                new FilePropertyChangeInfo { FileNodeID = bucketID, ChangeType = FilePropertyChangeTypes.BucketVersioning, NewValue = new AmazonBucketVersioningInfo { Status = AmazonBucketVersioningStatus.Enabled } },
                new FilePropertyChangeInfo { FileNodeID = bucketID, ChangeType = FilePropertyChangeTypes.BucketAccessLevel, NewValue = AmazonPublicBucketAccessLevel.Public },
                new FilePropertyChangeInfo { FileNodeID = bucketID, ChangeType = FilePropertyChangeTypes.BucketCORS, NewValue = cors },
            };
            var progress = new List<int>();
            Assert.True(composition.ResolveAll<IFilePropertySavingProviderFactory>().Any(f => f.TryGetProvider(project, null, out var saver) && saver.SaveChangesAsync(changes, p => progress.Add(p.ProcessedFiles)).Wait(30000)));
            Assert.Equal(Enumerable.Range(1, changes.Length), progress);

            var node = Provider.GetNodeByID(file, FileSystemNodeProperties.ContentType, AmazonFileSystemNodeProperties.StorageClass | AmazonFileSystemNodeProperties.ServerSideEncryptionMethod);
            Assert.Equal(("text/csv", AmazonStorageClass.ReducedRedundancy, AmazonServerSideEncryptionMethod.Aes256), (node.ContentType, node.StorageClass, node.ServerSideEncryptionMethod));
            Assert.Equal("p", Read("p.txt"));
            var bucketNode = Provider.GetNodeByID(bucketID, FileSystemNodeProperties.ID, AmazonFileSystemNodeProperties.BucketVersioning);
            Assert.Equal(AmazonBucketVersioningStatus.Enabled, bucketNode.BucketVersioning.Status);
            Assert.Equal(AmazonPublicBucketAccessLevel.Public, composition.Resolve<IAmazonBucketAccessService>().GetBucketAccessLevelAsync(project, bucketNode, false).Result);
            var read = composition.Resolve<IAmazonCorsService>().GetCorsAsync(bucket, Provider).Result;
            Assert.Equal(new[] { "https://a.example", "https://b.example" }, read.Entries.Select(e => e.Value).OrderBy(v => v));
            Assert.All(read.Entries, e => Assert.Equal(CorsMethods.Get | CorsMethods.Put, e.Methods));
        }

        // Links: a pre-signed one while the bucket is private (it downloads the object), the plain one once it is public.
        [Fact]
        public void PublicAndPreSignedLinks()
        {
            S3.PutBucket(bucket);
            Put("docs/l n.txt", "link");
            var links = composition.Resolve<IAmazonPublicLinkService>();
            var config = new AmazonPublicLinkRetrievalConfiguration { Project = project, FileSystemNodeID = Provider.GetNodeIDFromPath(bucket + "/docs/l n.txt", FileSystemNodeType.File) };

            var signed = links.GetPublicLinkAsync(config).Result;
            Assert.Contains("Signature", signed);
            using (var web = new WebClient())
                Assert.Equal("link", web.DownloadString(signed));

            composition.Resolve<IAmazonBucketAccessService>().SetBucketAccessLevelAsync(project, Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container), AmazonPublicBucketAccessLevel.Public).Wait();
            Assert.Equal(moto.Url + "/" + bucket + "/docs/l%20n.txt", links.GetPublicLinkAsync(config).Result);
            config.Mode = AmazonPublicLinkRetrievalMode.FromInternalCacheOnly;
            Assert.Equal(moto.Url + "/" + bucket + "/docs/l%20n.txt", links.GetPublicLinkAsync(config).Result);
        }

        // New bucket (under the root, in the region the dialog gives) and new folder, through the host's plan and the provider's agent; then a rename.
        [Fact]
        public void CreateBucketAndFolderThenRename()
        {
            var root = Provider.RootNodeID;
            var bucketID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container);
            var create = new DirectoryCreationParameters { Project = project, ParentFileNodeID = root, DirectoryFileNodeID = bucketID };
            create.Annotations["Region"] = "us-east-1";
            Assert.Equal(FileBulkOperationControllerStopReason.Completed, Run(Bulk.GetDirectoryCreationFileListBuilder(create)).Reason);
            Assert.Contains("+" + bucket, Children(root));

            var folder = Provider.GetNodeIDFromPath(bucket + "/new", FileSystemNodeType.Container);
            Assert.Equal(FileBulkOperationControllerStopReason.Completed, Run(Bulk.GetDirectoryCreationFileListBuilder(new DirectoryCreationParameters { Project = project, ParentFileNodeID = bucketID, DirectoryFileNodeID = folder })).Reason);
            Assert.Equal(new[] { "+new" }, Children(bucketID));

            Put("new/r.txt", "r");
            var e = Run(Bulk.GetRenameFileListBuilder(new RenameFileListBuilderParameters
            {
                Project = project,
                SourceFileNodeID = Provider.GetNodeIDFromPath(bucket + "/new/r.txt", FileSystemNodeType.File),
                TargetFileNodeID = Provider.GetNodeIDFromPath(bucket + "/new/s.txt", FileSystemNodeType.File)
            }));
            Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
            Assert.Equal(new[] { "s.txt" }, Children(folder));
            Assert.Equal("r", Read("new/s.txt"));
        }

        // Bucket names follow S3's rules; other names may not hold the separator.
        [Theory]
        [InlineData("good-name.1", null)]
        [InlineData("Upper", "uppercase")]
        [InlineData("ab", "3 to 63")]
        [InlineData("under_score", "only contain")]
        [InlineData("-dash", "begin and end")]
        [InlineData("192.168.5.4", "IP address")]
        [InlineData("xn--abc", "can't start with")]
        public void BucketNameRules(string name, string error)
        {
            var message = composition.Resolve<IAmazonFileSystemService>().GetContextInfoProvider(project).ValidateFileSystemNodeName(new FileSystemNodeNameValidationParameters { ParentID = Provider.RootNodeID, NodeName = name, NodeType = FileSystemNodeType.Container });
            if (error == null)
                Assert.Null(message);
            else
                Assert.Contains(error, message);
        }

        // A file that is gone is not read again and again: the client's 404 ends the read at once.
        [Fact]
        public void ReadingAMissingFileFailsAtOnce()
        {
            S3.PutBucket(bucket);
            var read = Provider.GetFileReadingSupportInfoAsync(Provider.GetNodeIDFromPath(bucket + "/none.txt", FileSystemNodeType.File));
            Assert.True(((System.Threading.Tasks.Task)read).ContinueWith(t => { }).Wait(TimeSpan.FromSeconds(20)), "the read was tried again and again");
            Assert.Equal(HttpStatusCode.NotFound, Assert.IsAssignableFrom<AmazonS3Exception>(read.Exception.GetBaseException()).StatusCode);
        }

        // IDs: a version's ID compares to its versionless one (normalized), and parents are found from nested folders.
        [Fact]
        public void VersionIDsCompareToTheirObject()
        {
            S3.PutBucket(bucket);
            S3.PutBucketVersioning(new PutBucketVersioningRequest { BucketName = bucket, VersioningConfig = new S3BucketVersioningConfig { Status = VersionStatus.Enabled } });
            Put("a/b/c.txt", "1");
            var id = Provider.GetNodeIDFromPath(bucket + "/a/b/c.txt", FileSystemNodeType.File);
            var latest = Provider.GetFileVersions(id).Single();

            Assert.NotEqual(id, latest.ID);
            Assert.Equal(id, Provider.GetNodeIDComparisonKey(latest.ID, IDComparisonType.Normalized));
            Assert.Equal(id, Provider.GetVersionlessNodeID(latest.ID));
            Assert.Equal(Provider.GetNodeIDFromPath(bucket + "/a/b", FileSystemNodeType.Container), Provider.GetParentNodeID(latest.ID));
            Assert.Equal("1", new StreamReader(Provider.OpenFileForReadingAsync(new FileReadingParameters { FileNodeID = latest.ID }).Result).ReadToEnd());
        }

        // Upload from the local disk through JalvaDor.Core's bulk copy: folders made, files put with the bucket's default storage class.
        [Fact]
        public void UploadFolderFromTheLocalDisk()
        {
            S3.PutBucket(bucket);
            var bucketID = Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container);
            composition.Resolve<IAmazonBucketSettingsService>().SetBucketSettingsAsync(project, bucketID, new AmazonBucketSettings { DefaultStorageClass = AmazonStorageClass.ReducedRedundancy }).Wait();
            var source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jd-s3-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                Directory.CreateDirectory(Path.Combine(source, "up", "deep"));
                File.WriteAllText(Path.Combine(source, "up", "u.txt"), "u");
                File.WriteAllText(Path.Combine(source, "up", "deep", "d.txt"), "d");
                var local = composition.Resolve<ILocalFileSystemService>().GetProvider();
                var e = Run(Bulk.GetDefaultUniformCopyOrMoveFileListBuilder(new UniformBulkCopyOrMoveParameters
                {
                    OperationType = UniformBulkOperationType.Copy,
                    SourceProject = local.Project,
                    TargetProject = project,
                    SourceFilesNodeIDsHint = new[] { Path.Combine(source, "up") },
                    SourceBaseContainerNodeID = source,
                    TargetBaseContainerNodeID = bucketID
                }));

                Assert.Equal(FileBulkOperationControllerStopReason.Completed, e.Reason);
                Assert.Equal(("u", "d"), (Read("up/u.txt"), Read("up/deep/d.txt")));
                Assert.Equal(S3StorageClass.ReducedRedundancy, S3.GetObjectMetadata(bucket, "up/u.txt").StorageClass);
            }
            finally
            {
                Directory.Delete(source, true);
            }
        }

        // The connection's Cloud Explorer node: root -> "Blob Storage", whose default command opens the Amazon/local window.
        [Fact]
        public void CloudExplorerNodeOpensTheFileManagementUI()
        {
            S3.PutBucket(bucket);
            S3.PutBucketVersioning(new PutBucketVersioningRequest { BucketName = bucket, VersioningConfig = new S3BucketVersioningConfig { Status = VersionStatus.Enabled } });
            Put("a.txt", "a");
            var log = new List<string>();
            IToolWindow window = null;
            var panels = new Dictionary<string, IFileSystemProvider>();
            object view = null;
            var toolbar = new System.Collections.ObjectModel.ObservableCollection<JalvaDor.Contracts.Shell.Actions.UIAction>();
            var left = WorkspaceTests.Fake.Of<IFileSystemUI>((m, a) =>
            {
                if (m == "set_FileSystemProvider") panels["left"] = (IFileSystemProvider)a[0];
                if (m == "set_AlternativeDataProvider") view = a[0];
                return m == "get_CurrentLocationID" ? Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container) : null;
            });
            Func<string, IFileManagementPanelUI> panel = side => WorkspaceTests.Fake.Of<IFileManagementPanelUI>((m, a) =>
                m == "get_CustomToolbarActions" ? toolbar : m != "get_FileSystemUI" ? null : side == "left" ? left : WorkspaceTests.Fake.Of<IFileSystemUI>((m2, a2) => { if (m2 == "set_FileSystemProvider") panels[side] = (IFileSystemProvider)a2[0]; return null; }));
            var ui = WorkspaceTests.Fake.Of<IFileManagementUI>((m, a) => m == "get_LeftPanel" ? panel("left") : m == "get_RightPanel" ? panel("right") : m == "get_UI" ? "the UI" : null);
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IAmazonCloudConnectionUIService>((m, a) => m == "get_CloudExplorerConnectionImage" ? "image" : null));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IFileManagementUIService>((m, a) => ui));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<JalvaDor.Contracts.Shell.IShellService>((m, a) => { if (m == "Invoke") ((Action)a[0])(); return null; }));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<ICloudExplorerService>((m, a) => { log.Add(m); return null; }));
            composition.RegisterComponent(WorkspaceTests.Fake.Of<IToolWindowsService>((m, a) => { log.Add(m); if (m == "AddToolWindow") window = (IToolWindow)a[0]; return null; }));
            project.Name = "My S3";

            var provider = composition.Resolve<ICloudUIProviderService>().GetCloudUIProvider(project);
            provider.AddUI(null);
            var nodes = provider.CloudExplorerNodeProvider;
            var root = nodes.GetNodeByID(nodes.ProviderNodeID);
            Assert.Equal(("My S3", "image"), (root.Name, root.Image));
            Assert.Contains("AddNodeProvider", log);
            var blob = nodes.GetNodeByID(nodes.GetChildNodeIDs(nodes.ProviderNodeID).Single());
            Assert.Equal(("Blob Storage", CloudExplorerNodeType.Connection, CloudExplorerNodeType.Other), (blob.Name, root.Type, blob.Type));

            blob.MenuItems.ItemCommands.Single(i => i.IsDefault).Execute(new MenuItemCommandExecutedEventArgs());
            Assert.Equal(("the UI", "Amazon Blob Storage @ 'My S3'"), (window.UI, window.Header));
            Assert.Contains("MakeToolWindowVisible", log);
            var s3 = panels["left"];
            Assert.Contains(s3.GetChildNodes(s3.RootNodeID, FileSystemChildNodeRetrievalOptions.Default, FileSystemNodeProperties.Name), n => n.Name == bucket);
            Assert.Equal(composition.Resolve<ILocalFileSystemService>().GetProvider(), panels["right"]);

            // A versioned bucket gives the S3 panel the "Show deleted objects" toggle, which switches it to the deleted-objects view and back.
            for (var deadline = DateTime.UtcNow.AddSeconds(10); toolbar.Count == 0 && DateTime.UtcNow < deadline; Thread.Sleep(50)) { }
            toolbar.Single().IsChecked = true;
            var deletedObjects = Assert.IsAssignableFrom<IAmazonFileSystemContainer>(view);
            Assert.False(deletedObjects.NeedToDisplayStandardContextMenuItems);
            Assert.Equal(new[] { "a.txt" }, deletedObjects.LoadFiles(Provider.GetNodeIDFromPath(bucket, FileSystemNodeType.Container), FileSystemNodeProperties.Name).Select(n => n.Name));
            toolbar.Single().IsChecked = false;
            Assert.Null(view);

            project.Name = "Renamed";
            provider.ApplyItemChanges(project, out bool reload);
            Assert.Equal(("Renamed", "Amazon Blob Storage @ 'Renamed'"), (root.Name, window.Header));
        }
    }
}
