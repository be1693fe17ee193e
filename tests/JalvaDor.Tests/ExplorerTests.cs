using System;
using System.Collections.Generic;
using System.Threading;
using JalvaDor.Contracts.Shell;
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
    }
}
