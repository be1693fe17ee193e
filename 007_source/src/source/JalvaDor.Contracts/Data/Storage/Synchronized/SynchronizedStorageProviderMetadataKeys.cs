/*
 * Defines constant string keys for synchronized storage provider metadata: display name, priority,
 * large image and tooltip text; each key equals its constant's name without the Key suffix.
 */
namespace JalvaDor.Contracts.Data.Storage.Synchronized
{
    public static class SynchronizedStorageProviderMetadataKeys
    {
        public const string DisplayNameKey = "DisplayName";
        public const string PriorityKey = "Priority";
        public const string LargeImageKey = "LargeImage";
        public const string TooltipTextKey = "TooltipText";
    }
}
