using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Cloud.Support;
using JalvaDor.Azure.Contracts.UI;
using JalvaDor.Contracts.Shell;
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
            }
        }
    }
}
