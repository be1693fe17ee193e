/*
 * Copies the id, string content, dequeue count and timestamps of an Azure Storage
 * CloudQueueMessage into a settable IQueueMessage. Later changes to the source message are not
 * seen here.
 */
using System;
using JalvaDor.Contracts.Queues.Provider;

sealed class QueueMessage : IQueueMessage
{
    public QueueMessage(Microsoft.WindowsAzure.Storage.Queue.CloudQueueMessage message)
    {
        ID = message.Id;
        Content = message.AsString;
        DequeueCount = message.DequeueCount;
        InsertionTime = message.InsertionTime;
        ExpirationTime = message.ExpirationTime;
        NextVisibleTime = message.NextVisibleTime;
    }

    public string ID { get; set; }
    public string Content { get; set; }
    public int DequeueCount { get; set; }
    public DateTimeOffset? InsertionTime { get; set; }
    public DateTimeOffset? ExpirationTime { get; set; }
    public DateTimeOffset? NextVisibleTime { get; set; }
}
