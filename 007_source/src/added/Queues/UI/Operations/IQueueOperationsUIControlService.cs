// Missing from the first commit: written from its implementer (018 QueueOperationsUIControl) and its caller (018 QueueSystemUI).
namespace JalvaDor.Contracts.Queues.UI.Operations
{
    /// <summary>The dialogs of the queue operations: creating a queue, writing a message, viewing a message.</summary>
    public interface IQueueOperationsUIControlService
    {
        /// <summary>Asks for a new queue name; set in <see cref="CreateQueueUIParameters.NewQueueName"/> when the user confirmed.</summary>
        void ShowCreateQueueUI(CreateQueueUIParameters parameters);

        /// <summary>Asks for a message; set in <see cref="CreateMessageUIParameters.Content"/> when the user confirmed.</summary>
        void ShowCreateMessageUI(CreateMessageUIParameters parameters);

        /// <summary>Shows a message.</summary>
        void ShowViewMessageUI(ViewMessageUIParameters parameters);
    }
}
