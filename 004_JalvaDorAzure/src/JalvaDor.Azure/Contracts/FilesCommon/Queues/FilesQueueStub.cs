/*
 * Serves queue operations from in-memory lists while also holding per-project connection state for
 * Azure Queue storage. Every message operation works on one shared message list whatever queue
 * name is passed, and the name list is used only by listing, creating and deleting queues. The
 * project, connection data and cloud client are linked: changing the project clears both cached
 * objects, and each is rebuilt lazily from the current project on its next access. The constructor
 * seeds two queue names and fifteen sample messages.
 */
using System.ComponentModel.Composition;
using System.Text;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Queues;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using System.Linq;
using System;

using System.Collections.Generic;

/// <summary>
/// Represents the queues provider for Microsoft Azure Queue storage, holding sample messages in memory.
/// </summary>
internal sealed class AzureQueueStorageProvider : IAzureQueuesProvider, IQueuesProvider
{
    #region Public Members
    #region IQueuesProvider

    /// <inheritdoc />
    public IProject? Project
    {
        get
        {
            lock (this)
                return m_Project;
        }
    }

    /// <summary>
    /// Sets the project.
    /// </summary>
    /// <param name="project">The project.</param>
    public void SetProject(IProject? project)
    {
        lock (this)
        {
            // Setting the same project again returns early, so the cached connection data and
            // client are kept.
            if (project == m_Project)
                return;
            m_Project = project!;
            // Clearing both caches makes ConnectionData and GetCloudQueueClient rebuild from the
            // new project.
            m_ConnectionData = null!;
            m_QueueClient = null!;
        }
    }
    #endregion
    #endregion

    #region Private Members
    #region Overrides

    /// <inheritdoc />
    public string[] GetQueues() => m_QueueNames.ToArray();

    /// <inheritdoc />
    public void CreateQueue(string queueName) => m_QueueNames.Add(queueName);

    /// <inheritdoc />
    public void DeleteQueue(string queueName) => m_QueueNames.Remove(queueName);

    /// <inheritdoc />
    public void ClearQueue(string queueName) => m_QueueMessages.Clear();

    /// <inheritdoc />
    public IQueueMessage[] PeekMessages(string queueName) => m_QueueMessages.ToArray();

    /// <summary>
    /// Adds the message to the queue.
    /// </summary>
    /// <param name="queueName">The queue name.</param>
    /// <param name="message">The message.</param>
    public void AddMessage(string queueName, IQueueMessage message) => m_QueueMessages.Add(message);

    ///<inheritdoc />
    public void GetMessage(string queueName)
    {
        // Removes the oldest entry in list order; on an empty list nothing happens and no error is
        // raised.
        if (m_QueueMessages.Count > 0)
            m_QueueMessages.RemoveAt(0);
    }

    /// <inheritdoc />
    public void InsertMessage(string queueName, string content, int secondsToLive, int secondsVisibilityTimeoutInterval)
    {
        // One timestamp is shared by all three times; for example, secondsToLive 60 and a
        // visibility interval of 30 give an expiry of now plus 60 seconds and a next visible time
        // of now plus 30 seconds.
        var now = DateTime.Now;
        m_QueueMessages.Add(new QueueMessage
        {
            Content = content,
            DequeueCount = 0,
            ExpirationTime = now + TimeSpan.FromSeconds(secondsToLive),
            InsertionTime = now,
            NextVisibleTime = now + TimeSpan.FromSeconds(secondsVisibilityTimeoutInterval)
        });
    }

    /// <summary>
    /// Names compare by exact ordinal value, so case matters.
    /// </summary>
    public IEqualityComparer<string> QueueNameComparer => StringComparer.Ordinal;
    #endregion

    private AzureConnectionData ConnectionData
    {
        get
        {
            lock (this)
            {
                // Data is fetched once per project; while Project is null it stays null and null
                // is returned.
                if (m_ConnectionData == null)
                {
                    // Project takes the same lock again, which is allowed for the thread already
                    // holding it.
                    var project = Project;
                    if (project != null)
                        m_ConnectionData = m_AzureConnectionService.GetConnectionData(project);
                }

                return m_ConnectionData!;
            }
        }
    }

    [Import]
    private IAzureConnectionService m_AzureConnectionService = default!;

    private CloudQueueClient GetCloudQueueClient()
    {
        // Built on first call and reused until SetProject clears it; this check runs outside the
        // lock.
        if (m_QueueClient == null)
            m_QueueClient = CreateCloudQueueClient();

        return m_QueueClient;
    }

    private CloudQueueClient CreateCloudQueueClient()
    {
        // Project must be set and implement IProjectPropertyGroupContainer or the cast fails, and
        // Parse throws if the property is not a valid storage connection string.
        var cloudStorageAccount = CloudStorageAccount.Parse(((IProjectPropertyGroupContainer)Project!).GetProperty(StringLookup.GetString(988786515))!);
        var client = cloudStorageAccount.CreateCloudQueueClient();
        // Failed requests fail at once instead of being retried, and each server call is limited
        // to 30 seconds.
        client.DefaultRequestOptions.RetryPolicy = new NoRetry();
        client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromSeconds(30);
        return client;
    }

    private string GenerateRandomString()
    {
        // Each of the 128 characters is picked at random from the same lookup string, with repeats
        // allowed.
        return new string((from s in Enumerable.Repeat(StringLookup.GetString(988784423), 128)
                           select s[m_Random.Next(s.Length)]).ToArray());
    }

    private IProject m_Project = default!;
    private List<IQueueMessage> m_QueueMessages = default!;

    private AzureConnectionData m_ConnectionData = default!;

    private CloudQueueClient m_QueueClient = default!;

    private List<string> m_QueueNames = default!;

    #region Fields

    /// <summary>
    /// A single instance gives successive calls one continuing random sequence.
    /// </summary>
    private System.Random m_Random = new System.Random();

    #endregion

    public AzureQueueStorageProvider()
    {
        m_QueueNames = new List<string>(new[]
        {
                StringLookup.GetString(988784411), StringLookup.GetString(988784397)
            });

        m_QueueMessages = new List<IQueueMessage>();

        var now = DateTime.Now;
        // Insertion times are 15 seconds apart, so the first is the construction time and the
        // fifteenth is 210 seconds later; each message expires 10,000 seconds after its own
        // insertion.
        for (int queueMessageIndex = 0; queueMessageIndex < 15; queueMessageIndex++)
        {
            m_QueueMessages.Add(new QueueMessage
            {
                Content = GenerateRandomString(),
                DequeueCount = 0,
                ID = Guid.NewGuid().ToString(StringLookup.GetString(988784447)),
                InsertionTime = now,
                ExpirationTime = now + TimeSpan.FromSeconds(10_000),
            });

            now += TimeSpan.FromSeconds(15);
        }
    }
    #endregion
}
