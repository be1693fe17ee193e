/*
 * Manages Azure Storage queues for one project at a time. It builds the connection data and the
 * queue client from the project's settings on first use, checks queue names, and wraps the queue
 * calls: list, create, delete, clear, peek, insert and get. Calls to SetProject clear both caches,
 * so the next operation rebuilds them for the new project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaDor.Contracts.Projects;
using JalvaDor.Contracts.Queues.ContextInfo;
using JalvaDor.Contracts.Queues.Provider;
using JalvaDor.Azure.Contracts.Connection;
using JalvaDor.Azure.Contracts.Queues;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Microsoft.WindowsAzure.Storage.RetryPolicies;

sealed class AzureQueuesProvider :
  IAzureQueuesProvider
{
  private IProject project;

  private AzureConnectionData connectionData;

  [System.ComponentModel.Composition.Import]
  private IAzureConnectionService AzureConnectionService { get; set; }

  public AzureQueuesProvider() {
  }

  public IProject Project {
    get {
      lock (this)
        return this.project;
    }
  }

  /// <summary>
  /// Passing the same project again does nothing; a different one drops the cached connection data
  /// and client.
  /// </summary>
  public void SetProject(IProject project) {
    lock (this) {
      if (project == this.project)
        return;

      this.project = project;
      this.connectionData = null;
      this.queueClient = null;
    }
  }

  private AzureConnectionData GetConnectionData() {
    lock (this) {
      if (this.connectionData == null) {
        var p = this.Project;

        if (p != null)
          this.connectionData = this.AzureConnectionService.GetConnectionData(p);
      }

      return this.connectionData;
    }
  }

  private CloudQueueClient queueClient;

  /// <summary>
  /// Builds the client on first use and reuses it until SetProject sets it back to null.
  /// </summary>
  private CloudQueueClient GetQueueClient() {
    if (this.queueClient == null)
      this.queueClient = this.GetQueueClientImpl();

    return this.queueClient;
  }

  private CloudQueueClient GetQueueClientImpl() {
    // The connection string comes from a project property, so the project must also implement
    // IProjectPropertyGroupContainer or this cast throws.
    var account = CloudStorageAccount.Parse(
      ((IProjectPropertyGroupContainer)this.Project).GetProperty(StringLookup.GetString(988786515))
    );

    var client = account.CreateCloudQueueClient();
    // With no retries, a failed request reaches the caller at once; each request may take up to 30
    // seconds on the server.
    client.DefaultRequestOptions.RetryPolicy = new NoRetry();
    client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromSeconds(30);
    return client;
  }

  public string ValidateQueueName(QueuesNameValidationParameters p) {
    if (p == null)
      throw new ArgumentNullException(StringLookup.GetString(988783666));

    // validate queue name
    // http://msdn.microsoft.com/en-us/library/windowsazure/dd179349.aspx
    if (string.IsNullOrEmpty(p.ValueToValidate))
      return StringLookup.GetString(988783655);

    // Because && binds tighter than ||, the minimum of 3 applies only without
    // SkipMinLengthValidation, but the limit of 63 always applies: "ab" fails unless skipped, and
    // 64 characters always fail.
    if (!p.SkipMinLengthValidation && p.ValueToValidate.Length < 3 || p.ValueToValidate.Length > 63)
      return StringLookup.GetString(988783685);

    int n = 0;

    // Each character must be a digit, a lowercase a to z letter or a hyphen, and a hyphen may not
    // come first or last: "q-1" passes, "-q" fails when n is 0.
    foreach (var ch in p.ValueToValidate) {
      var isDigit = char.IsDigit(ch);

      if (n == 0 || n == p.ValueToValidate.Length - 1) {
        // first and last characters
        if (ch == '-')
          return StringLookup.GetString(988783769);
      }

      if (!isDigit) {
        if (!(ch >= 'a' && ch <= 'z')) {
          if (ch != '-')
            return StringLookup.GetString(988783824);
        }
      }

      ++n;
    }

    // Null means the name is valid; any other result is the message to show.
    return null;
  }

  public string[] GetQueues() {
    return (
      from queue in this.GetQueueClient().ListQueues()
      select queue.Name
    ).ToArray();
  }

  public void CreateQueue(string queueName) {
    this.GetQueueClient()
      .GetQueueReference(queueName)
      .CreateIfNotExists();
  }

  public void DeleteQueue(string queueName) {
    this.GetQueueClient()
      .GetQueueReference(queueName)
      .DeleteIfExists();
  }

  public void ClearQueue(string queueName) {
    this.GetQueueClient()
      .GetQueueReference(queueName)
      .Clear();
  }

  public IQueueMessage[] PeekMessages(string queueName) {
    var messages =
      from msg in this.GetQueueClient()
        .GetQueueReference(queueName)
        .PeekMessages(CloudQueueMessage.MaxNumberOfMessagesToPeek)
      select new QueueMessage(msg);

    return messages.ToArray();
  }

  public void InsertMessage(string queueName, string data, int insertExpiration, int insertDelay) {
    this.GetQueueClient()
      .GetQueueReference(queueName)
      .AddMessage(new CloudQueueMessage(data), TimeSpan.FromSeconds(insertExpiration), TimeSpan.FromSeconds(insertDelay));
  }

  public void GetMessage(string queueName) {
    var queue = this.GetQueueClient().GetQueueReference(queueName);
    // The returned message is discarded.
    queue.GetMessage();
  }

  public IEqualityComparer<string> QueueNameComparer {
    get {
      // Ordinal comparison treats names that differ only in case as different.
      return StringComparer.Ordinal;
    }
  }
}
