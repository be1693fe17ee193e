// Missing from the first commit: written from its callers.
using System;

namespace JalvaDor.Contracts.Queues.Provider
{
    public interface IQueueMessage
    {
        string ID { get; }
        string Content { get; }
        int DequeueCount { get; }
        DateTimeOffset? InsertionTime { get; }
        DateTimeOffset? ExpirationTime { get; }
        DateTimeOffset? NextVisibleTime { get; }
    }
}
