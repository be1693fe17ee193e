// Missing from the first commit: a task scheduler that runs each task on its own background thread of a given priority.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal sealed class PriorityScheduler : TaskScheduler
{
    public static readonly PriorityScheduler BelowNormal = new PriorityScheduler(ThreadPriority.BelowNormal);

    readonly ThreadPriority _priority;

    PriorityScheduler(ThreadPriority priority) { _priority = priority; }

    protected override void QueueTask(Task task) =>
        new Thread(() => TryExecuteTask(task)) { IsBackground = true, Priority = _priority }.Start();

    protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;

    protected override IEnumerable<Task> GetScheduledTasks() => Enumerable.Empty<Task>();
}
