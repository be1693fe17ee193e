using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaDor.Contracts.Files.BulkOperations;
using Xunit;

namespace JalvaDor.Tests
{
    static class BulkOperationRunner
    {
        // Runs preparation and operation to their end; any error cancels the operation and fails the test.
        public static FileBulkOperationControllerStopEventArgs RunToCompletion(this IFileBulkOperationsService bulk, IFileBulkOperationPreparationAgent builder)
        {
            var controller = bulk.GetBulkOperationController(builder);
            var stopped = new TaskCompletionSource<FileBulkOperationControllerStopEventArgs>();
            var errors = new List<Exception>();
            controller.PhaseChanging += (s, e) =>
            {
                if (e.NewPhase == FileBulkOperationControllerPhases.Operation)
                    controller.GetOperationAgent().ErrorOccured += (s2, e2) => { errors.Add(e2.Exception); e2.Resolution = FileBulkOperationErrorResolution.Cancel; };
            };
            controller.Stopped += (s, e) => stopped.TrySetResult(e);
            controller.Start();
            Assert.True(stopped.Task.Wait(TimeSpan.FromSeconds(60)), "the operation did not stop");
            Assert.Empty(errors);
            Assert.True(stopped.Task.Result.Reason == FileBulkOperationControllerStopReason.Completed, stopped.Task.Result.ErrorException?.ToString());
            return stopped.Task.Result;
        }
    }
}
