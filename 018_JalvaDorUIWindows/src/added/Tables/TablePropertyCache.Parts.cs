// Missing from the first commit: the selectors TablePropertyCache builds its per-entity caches with:
// one TimestampPropertyCache per row, keyed by the row's entity ID.
using JalvaDor.Contracts.Tables.Provider;

internal sealed partial class TablePropertyCache
{
    private sealed partial class SelectorHolder
    {
        public TimestampPropertyCache CreateCache(EntityRow row)
        {
            return new TimestampPropertyCache(row);
        }

        public ITableEntityID GetKey(TimestampPropertyCache cache)
        {
            return cache.GetSource().ID;
        }
    }
}
