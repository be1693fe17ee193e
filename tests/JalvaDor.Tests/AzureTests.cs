using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JalvaDor.Azure.Contracts;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Contracts.ComponentModel.Composition;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Queues.ContextInfo;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Contracts.Tables.ContextInfo;
using JalvaDor.Contracts.Tables.Provider;
using JalvaDor.Core;
using Microsoft.WindowsAzure.Storage.Blob;
using Xunit;

namespace JalvaDor.Tests
{
    /// <summary>Azurite (npm) on free ports of 127.0.0.1 with a temporary folder, for the tests of one class; stopped after them.</summary>
    public sealed class AzuriteServer : IDisposable
    {
        const string Account = "devstoreaccount1";
        const string Key = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
        readonly Process process;
        readonly string folder = Path.Combine(Path.GetTempPath(), "jd-azurite-" + Guid.NewGuid().ToString("N"));
        public readonly string ConnectionString;

        public AzuriteServer()
        {
            Directory.CreateDirectory(folder);
            int blob = FreePort(), queue = FreePort(), table = FreePort();
            process = Process.Start(new ProcessStartInfo("azurite",
                $"--silent --skipApiVersionCheck --loose --location \"{folder}\" --blobHost 127.0.0.1 --blobPort {blob} --queueHost 127.0.0.1 --queuePort {queue} --tableHost 127.0.0.1 --tablePort {table}")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            foreach (var port in new[] { blob, queue, table })
                WaitForPort(port);
            ConnectionString = $"DefaultEndpointsProtocol=http;AccountName={Account};AccountKey={Key};" +
                $"BlobEndpoint=http://127.0.0.1:{blob}/{Account};QueueEndpoint=http://127.0.0.1:{queue}/{Account};TableEndpoint=http://127.0.0.1:{table}/{Account}";
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void WaitForPort(int port)
        {
            for (var until = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < until; Thread.Sleep(200))
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { }
            }
            throw new TimeoutException("no server on port " + port);
        }

        public void Dispose()
        {
            try { if (!process.HasExited) { process.Kill(); process.WaitForExit(10000); } } catch (InvalidOperationException) { }
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }
    }

    /// <summary>Azure Storage (JalvaDor.Azure): connections, tables and queues against Azurite, through the composed services.</summary>
    public sealed class AzureTests : IClassFixture<AzuriteServer>, IDisposable
    {
        readonly ChassisService chassis = new ChassisService { CommandLineArguments = new[] { "/install" } };
        readonly IComponentCompositionService composition;
        readonly AzuriteServer server;
        readonly IProject project;

        public AzureTests(AzuriteServer server)
        {
            this.server = server;
            chassis.LoadPackages();
            composition = chassis.ComponentCompositionService;
            project = Connection(server.ConnectionString);
        }

        public void Dispose() => chassis.Dispose();

        IProject Connection(string connectionString)
        {
            var projects = composition.Resolve<IProjectService>();
            var p = projects.CreateProject(projects.CreateSolution().RootFolder);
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

            // the Azurite connection has tables, so it is no blob-only account
            Assert.False(Connections.IsBlobStorageConnection(server.ConnectionString).Result);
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

    static class ProjectTestExtensions
    {
        public static IProject With(this IProject project, string name, string value)
        {
            project.SetProperty(name, value);
            return project;
        }
    }
}
