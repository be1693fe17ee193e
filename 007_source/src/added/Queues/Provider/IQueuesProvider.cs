// Missing from the first commit: the queues provider contracts, written from 004's AzureQueuesProvider and
// QueuesProviderFactory, and from 018's queue windows (a99.xaml.cs), which find them through the services.
using System.Collections.Generic;
using JalvaDor.Contracts.Projects;

namespace JalvaDor.Contracts.Queues.Provider
{
    /// <summary>A storage's queues and their messages.</summary>
    public interface IQueuesProvider
    {
        /// <summary>The connection the provider serves (the queues window hands it on to its dialogs).</summary>
        IProject Project { get; }
        string[] GetQueues();
        void CreateQueue(string queueName);
        void DeleteQueue(string queueName);
        void ClearQueue(string queueName);
        IQueueMessage[] PeekMessages(string queueName);
        void InsertMessage(string queueName, string data, int insertExpiration, int insertDelay);
        void GetMessage(string queueName);
    }

    public interface IQueuesProviderFactory
    {
        bool TryGetProvider(IProject project, out IQueuesProvider provider);
    }

    /// <summary>Finds the queues provider for a connection.</summary>
    public interface IQueuesProviderService
    {
        IQueuesProvider GetProvider(IProject project);
    }
}

namespace JalvaDor.Contracts.Queues.ContextInfo
{
    /// <summary>Names and rules of a storage's queues.</summary>
    public interface IQueuesContextInfoProvider
    {
        string ValidateQueueName(QueuesNameValidationParameters parameters);
        IEqualityComparer<string> QueueNameComparer { get; }
    }

    public interface IQueuesContextInfoProviderFactory
    {
        bool TryGetProvider(IProject project, out IQueuesContextInfoProvider provider);
    }

    /// <summary>Finds the queues context information for a connection.</summary>
    public interface IQueuesContextInfoProviderService
    {
        IQueuesContextInfoProvider GetProvider(IProject project);
    }
}
