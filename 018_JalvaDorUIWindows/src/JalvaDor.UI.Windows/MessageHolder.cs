/*
 * Wraps one queue message and can tell whether another message has the same ID.
 */
using JalvaDor.Contracts.Queues.Provider;
using System;

internal sealed class MessageHolder
{
    private IQueueMessage message;

    public MessageHolder()
    {
    }

    public IQueueMessage Message
    {
        get
        {
            return this.message;
        }
        set
        {
            this.message = value;
        }
    }

    internal bool IsSameMessage(IQueueMessage other)
    {
        // Exactly one null gives false, and both null gives true. Otherwise the IDs are compared
        // ordinally, which is case-sensitive.
        return !(other == null ^ this.Message == null) && (((object)other == null) || other.ID.Equals(this.Message.ID, StringComparison.Ordinal));
    }
}
