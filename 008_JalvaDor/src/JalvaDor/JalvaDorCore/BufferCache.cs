/*
 * Holds two separate caches that are created lazily on first use. The first is a fixed pool of
 * block-sized buffers keyed by offset and guarded by syncRoot; when a new offset arrives, the slot
 * with the oldest Created stamp is reused. The second is a map of byte chunks held by weak
 * references and guarded by chunkLock; a small ring of strong references keeps the most recently
 * touched chunks from being collected. Store and SetChunk trigger initialization, while TryLoad
 * and TryGetChunk just return false until it has happened.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal sealed partial class BufferCache
{
    private sealed partial class Chunk
    {
        public byte[] Data;
        public bool IsComplete;

        public Chunk()
        {
        }

        public Chunk(byte[] data, int offset, int length, bool isComplete)
        {
            Assign(data, offset, length, isComplete);
        }
    }

    private readonly object syncRoot = new object();
    private CachedBuffer[] buffers;
    private Dictionary<int, CachedBuffer> buffersByOffset;
    /// <summary>
    /// The flag is volatile so that the unlocked checks in EnsureInitialized, TryLoad and
    /// TryGetChunk see the value written inside the lock.
    /// </summary>
    private volatile bool initialized;
    private CacheSettings settings;
    /// <summary>
    /// Entries can be collected once nothing else references their chunk; recentChunks holds the
    /// last few strongly.
    /// </summary>
    private Dictionary<int, System.WeakReference> chunks;
    private object chunkLock;
    /// <summary>
    /// PruneChunks rebuilds the map when the entry count reaches this value.
    /// </summary>
    private int chunkCleanupThreshold;
    private object[] recentChunks;
    /// <summary>
    /// This is the next ring slot to overwrite, and it wraps back to 0 at the end.
    /// </summary>
    private int recentIndex;

    public BufferCache(CacheSettings settings)
    {
        this.settings = settings;
    }

    /// <summary>
    /// The second check inside the lock stops two racing threads from both allocating the state.
    /// The flag is set last, so a thread that sees true finds every field ready.
    /// </summary>
    private void EnsureInitialized()
    {
        if (initialized) return;
        object lockObject = syncRoot;
        System.Threading.Monitor.Enter(lockObject);
        try {
        if (initialized) return;
        buffers = new CachedBuffer[settings.BufferCount];
        for (int index = 0; index < settings.BufferCount; index++)
        {
            buffers[index] = new CachedBuffer();
        }
        buffersByOffset = new Dictionary<int, CachedBuffer>();
        chunks = new Dictionary<int, System.WeakReference>();
        chunkLock = new object();
        chunkCleanupThreshold = settings.ChunkCleanupThreshold;
        recentChunks = new object[settings.RecentChunkCount];
        initialized = true;
        } finally { System.Threading.Monitor.Exit(lockObject); }
    }

    /// <summary>
    /// If the offset is already cached, only that entry's timestamp is refreshed and no data is
    /// copied. Otherwise the slot with the oldest Created value is overwritten.
    /// </summary>
    public void Store(CachedBuffer buffer)
    {
        EnsureInitialized();
        CachedBuffer cached;
        int index;
        object lockObject = syncRoot;
        System.Threading.Monitor.Enter(lockObject);
        try
        {
            if (buffersByOffset.TryGetValue(buffer.Offset, out cached) && cached != null)
            {
                cached.Created = buffer.Created;
                return;
            }
            int oldestIndex = 0;
            System.DateTime oldest = buffers[0].Created;
            for (index = 1; index < settings.BufferCount; index++)
            {
                if (buffers[index].Created < oldest)
                {
                    oldestIndex = index;
                    oldest = buffers[index].Created;
                }
            }
            cached = buffers[oldestIndex];
            if (cached.Data == null)
            {
                cached.Data = new byte[settings.BlockSize];
            }
            else
            {
                // The evicted offset's key is set to null rather than removed, so TryLoad and
                // Store treat it as absent.
                buffersByOffset[cached.Offset] = null;
            }
            CopyBuffer(buffer, cached);
            buffersByOffset[cached.Offset] = cached;
            // Null keys pile up as slots are reused. For example, with BufferCount 4 they are
            // purged once the map holds more than 8 keys.
            if (buffersByOffset.Count > settings.BufferCount * 2)
            {
                RemoveEmptyEntries();
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(lockObject);
        }
    }

    /// <summary>
    /// Keys are collected first because a Dictionary cannot be changed while it is being
    /// enumerated. The caller already holds syncRoot.
    /// </summary>
    private void RemoveEmptyEntries()
    {
        Dictionary<int, CachedBuffer> entries = buffersByOffset;
        List<int> emptyKeys = new List<int>();
        foreach (KeyValuePair<int, CachedBuffer> entry in entries)
        {
            if (entry.Value == null)
            {
                emptyKeys.Add(entry.Key);
            }
        }
        foreach (int key in emptyKeys)
        {
            entries.Remove(key);
        }
    }

    /// <summary>
    /// On a hit, the data is copied into the caller's buffer, whose Data must be at least BlockSize
    /// long. The copy also restamps the cached entry, so a load counts as recent use for eviction.
    /// </summary>
    public bool TryLoad(int offset, ref CachedBuffer buffer)
    {
        if (!initialized)
            return false;
        object lockObject = syncRoot;
        System.Threading.Monitor.Enter(lockObject);
        try {
        CachedBuffer cached;
        if (buffersByOffset.TryGetValue(offset, out cached) && cached != null) {
        CopyBuffer(cached, buffer);
        return true;
        }
        } finally { System.Threading.Monitor.Exit(lockObject); }
        return false;
    }

    /// <summary>
    /// The source is stamped with the current UTC time before copying, so the buffer written by
    /// Store or read by TryLoad becomes the newest. The whole BlockSize is copied whatever Length
    /// says.
    /// </summary>
    private void CopyBuffer(CachedBuffer source, CachedBuffer target)
    {
        source.Created = System.DateTime.UtcNow;
        target.Offset = source.Offset;
        target.Length = source.Length;
        target.Created = source.Created;
        System.Buffer.BlockCopy(source.Data, 0, target.Data, 0, settings.BlockSize);
    }

    /// <summary>
    /// A chunk already in the ring is not added twice. Otherwise it replaces the oldest slot; for
    /// example, with three slots the fourth distinct chunk pushes out the first, which is then held
    /// only weakly. The caller holds chunkLock.
    /// </summary>
    private void KeepAlive(object chunk)
    {
        for (int index = 0; index < recentChunks.Length; index++)
        {
            if (recentChunks[index] == chunk)
                return;
        }
        recentChunks[recentIndex] = chunk;
        recentIndex++;
        if (recentIndex == recentChunks.Length)
        {
            recentIndex = 0;
        }
    }

    /// <summary>
    /// The map is rebuilt with live references only, and the threshold becomes twice the survivors
    /// but at least 10. For example, 7 survivors give 14 and 3 survivors give 10.
    /// </summary>
    private void PruneChunks()
    {
        if (chunks.Count >= chunkCleanupThreshold)
        {
            Dictionary<int, System.WeakReference> alive = new Dictionary<int, System.WeakReference>();
            foreach (KeyValuePair<int, System.WeakReference> entry in chunks)
            {
                if (entry.Value.IsAlive)
                {
                    alive.Add(entry.Key, entry.Value);
                }
            }
            chunks = alive;
            chunkCleanupThreshold = System.Math.Max(alive.Count * 2, 10);
        }
    }

    /// <summary>
    /// A live chunk under the key is reassigned only when its current Data is shorter than the new
    /// length, so a shorter write never replaces a longer one. A missing or collected chunk is
    /// replaced by a new one after pruning.
    /// </summary>
    public void SetChunk(int key, byte[] data, int offset, int length, bool isComplete)
    {
        EnsureInitialized();
        object lockObject = chunkLock;
        System.Threading.Monitor.Enter(lockObject);
        try {
        System.WeakReference reference;
        Chunk chunk;
        if (chunks.TryGetValue(key, out reference))
        {
            chunk = reference.Target as Chunk;
            if (chunk != null)
            {
                if (chunk.Data.Length < length)
                {
                    chunk.Assign(data, offset, length, isComplete);
                }
                KeepAlive(chunk);
                return;
            }
        }
        PruneChunks();
        chunk = new Chunk(data, offset, length, isComplete);
        chunks[key] = new System.WeakReference(chunk);
        KeepAlive(chunk);
        } finally { System.Threading.Monitor.Exit(lockObject); }
    }

    /// <summary>
    /// Copies count bytes from the start of the chunk. If the chunk holds fewer bytes, the call
    /// succeeds only when the chunk is marked complete. For example, asking for 100 bytes from 60
    /// stored bytes copies 60 if the chunk is complete and returns false if it is not.
    /// </summary>
    public bool TryGetChunk(int key, byte[] buffer, int offset, int count, out int copied)
    {
        copied = 0;
        if (!initialized)
            return false;
        Chunk chunk;
        object lockObject = chunkLock;
        System.Threading.Monitor.Enter(lockObject);
        try {
        int available;
        System.WeakReference reference;
        if (!chunks.TryGetValue(key, out reference))
            return false;
        chunk = reference.Target as Chunk;
        if (chunk == null)
            return false;
        available = chunk.Data.Length;
        copied = count;
        if (available < count) {
        if (!chunk.IsComplete) return false;
        copied = available;
        }
        System.Buffer.BlockCopy(chunk.Data, 0, buffer, offset, copied);
        KeepAlive(chunk);
        } finally { System.Threading.Monitor.Exit(lockObject); }
        return true;
    }
}
