using System;
using JalvaDor.Contracts.Queues.Provider;

sealed class QueueMessage : IQueueMessage
{
    public string ID { get; set; }
    public string Content { get; set; }
    public int DequeueCount { get; set; }
    public DateTimeOffset? InsertionTime { get; set; }
    public DateTimeOffset? ExpirationTime { get; set; }
    public DateTimeOffset? NextVisibleTime { get; set; }
}
