using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Amazon.S3;
using Amazon.S3.Model;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Amazon.Contracts.FileSystem;
using JalvaDor.Amazon.Contracts.UI;
using JalvaDor.Amazon.Contracts.Versioning.UI;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.Contracts.Projects;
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
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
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

            for (var deadline = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(200))
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) when (DateTime.UtcNow < deadline && !process.HasExited) { }
            }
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
        readonly ChassisService chassis = new ChassisService { CommandLineArguments = new[] { "/install" } };
        readonly IComponentCompositionService composition;
        readonly IAmazonConnectionService connections;
        readonly IProject project;
        readonly string bucket = "b" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public AmazonTests(MotoServer moto)
        {
            this.moto = moto;
            chassis.LoadPackages();
            composition = chassis.ComponentCompositionService;
            connections = composition.Resolve<IAmazonConnectionService>();
            var projects = composition.Resolve<IProjectService>();
            project = projects.CreateProject(projects.CreateSolution().RootFolder);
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
    }
}
