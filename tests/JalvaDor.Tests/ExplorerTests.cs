using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using JalvaDor.Contracts.Cloud.Explorer;
using JalvaDor.Contracts.Cloud.Folder.UI;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Cloud.Provider.UI;
using JalvaDor.Contracts.Cloud.Support;
using JalvaDor.Contracts.Files.ManagementUI;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Shell.ToolWindows;
using JalvaDor.Azure.Contracts.UI;
using JalvaDor.Contracts.Shell;
using JalvaDor.Ftp.Contracts;
using JalvaDor.Ftp.Contracts.UI;
using JalvaDor.Core;
using Xunit;

namespace JalvaDor.Tests
{
    // Rules under the Cloud Explorer and file windows that load without WPF.
    public sealed class ExplorerTests
    {
        // A UI thread's context that runs posted work only when asked.
        sealed class QueueContext : SynchronizationContext
        {
            public readonly Queue<Action> Posted = new Queue<Action>();

            public override void Post(SendOrPostCallback d, object state) => Posted.Enqueue(() => d(state));
        }

        // Progress reported many times between two frames is shown by one run; a change after that run schedules the next.
        [Fact]
        public void FrameLimitedStateFoldsChangesIntoOneRun()
        {
            var ui = new QueueContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(ui);
            try
            {
                int runs = 0;
                var state = new FrameLimitedActionState();
                state.Start(() => runs++);
                state.StateChanged();
                state.StateChanged();
                state.StateChanged();
                Assert.Single(ui.Posted);
                ui.Posted.Dequeue()();
                Assert.Equal(1, runs);
                state.StateChanged();
                Assert.Single(ui.Posted);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    
        sealed class Pictures : IAzureCloudSupportUIService, IFtpCloudSupportUIService
        {
            public object CloudImage => null;
        }

        // File/New connection lists the storages the plug-ins support, by name; connections dropped on the tree find their importers.
        [Fact]
        public void NewConnectionOffersThePluginsStoragesByName()
        {
            using (var chassis = TestHost.Compose())
            {
                var composition = chassis.ComponentCompositionService;
                // The storages' pictures come from their UI parts, which need WPF.
                var container = composition.Resolve<CompositionContainer>();
                container.ComposeExportedValue<IAzureCloudSupportUIService>(new Pictures());
                container.ComposeExportedValue<IFtpCloudSupportUIService>(new Pictures());

                string[] names = composition.Resolve<ICloudSupportService>().Providers.Select(p => p.CloudName).ToArray();
                Assert.True(names.Length >= 2, string.Join(", ", names));
                Assert.Equal(names.OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase), names);
                Assert.NotEmpty(composition.Resolve<ICloudConnectionImportService>().Providers);

                // A FileZilla site, as the drop hands it to the importer that takes its file: a connection to the bare server name.
                var site = new CloudConnectionImportFromFileParameters { FilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".FileZilla") };
                System.IO.File.WriteAllText(site.FilePath, "<Servers><Server Name=\"site\" Host=\"ftp.example.com\" Port=\"21\" Protocol=\"PASV\"/></Servers>");
                Assert.True(composition.ResolveAll<ICloudConnectionImportFromFileProvider>().Single(p => p.IsFileSupported(site.FilePath, out _)).ImportFromFile(site));
                Assert.Equal("ftp.example.com", ((IProject)site.Item).GetHost());
                System.IO.File.Delete(site.FilePath);
            }
        }

        // The workspace in the Cloud Explorer as the start adds it: the root folder's provider, added hidden, gives the
        // providers of its items; a subfolder is a Folder node with the folder picture, and gives its connection's provider.
        [Fact]
        public void WorkspaceFoldersGiveTheProvidersOfTheirItems()
        {
            using (var chassis = TestHost.Compose())
            {
                var composition = chassis.ComponentCompositionService;
                var added = new List<string>();
                composition.RegisterComponent(WorkspaceTests.Fake.Of<ICloudExplorerService>((m, a) => { added.Add(m + " " + a[0]); return null; }));
                composition.RegisterComponent(WorkspaceTests.Fake.Of<IFolderCloudExplorerUIService>((m, a) => "folder image"));
                // The FTP connection's provider needs these window services.
                composition.RegisterComponent(WorkspaceTests.Fake.Of<IFtpCloudConnectionUIService>((m, a) => null));
                composition.RegisterComponent(WorkspaceTests.Fake.Of<IFileManagementUIService>((m, a) => null));
                composition.RegisterComponent(WorkspaceTests.Fake.Of<IToolWindowsService>((m, a) => null));
                var projects = composition.Resolve<IProjectService>();
                var solution = projects.CreateSolution();
                var folder = solution.CreateFolder(solution.RootFolder);
                folder.Name = "Work";
                solution.RootFolder.Items.Add(folder);
                var connection = projects.CreateProject(folder);
                connection.SetFtpProjectType();
                folder.Items.Add(connection);

                var root = composition.Resolve<ICloudUIProviderService>().GetCloudUIProvider(solution.RootFolder);
                root.AddUI(null, true);
                Assert.Empty(added);
                var work = root.CloudExplorerNodeProvider.GetChildProviders().Single();
                work.AddUI(null);
                var node = work.CloudExplorerNodeProvider.ProviderNode;
                Assert.Equal((CloudExplorerNodeType.Folder, "Work", "folder image", (ISolutionItem)folder), (node.Type, node.Name, node.Image, node.SolutionItem));
                Assert.Equal(new[] { "AddNodeProvider " }, added);
                Assert.Same(connection, work.CloudExplorerNodeProvider.GetChildProviders().Single().Item);
            }
        }
    }
}
