using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Collections.Concurrent;

namespace GameUtils
{

    // CacheItemCount == 0 => No Caching, could be because there is no PersistentCacheDir specified.
    public class LRUCache<V> where V : ILRUCacheItem, new()
    {
        public static long m_sortId = 0;  // Race condition... but who care.

        private static long m_handleCounter = 0;
        private static int m_cacheIdGen = 0;

        /// <summary>
        /// Maps sort id to handle. The lowest sort id is the least recently used item.
        /// </summary>
        protected SortedDictionary<long, long> m_sortingDictionary;      // order of key, key
        protected Dictionary<long, V> m_lruDictionary;        // handle, value

        private int m_cacheId = 0;
        protected int m_cacheItemCount;   // Even number works at this case. (# of cached items)
        protected long m_bytesPerItem = 1;
        protected long m_cacheSizeBytes;
        protected object m_lock;
        protected string m_cacheDir;
        protected bool m_readOnly;

        protected bool m_writeCacheToJSON = true;
        protected bool m_cacheBurstWrite = false;

        public class KeySort : IComparer<long>
        {
            public int Compare(long x, long y)
            {
                if (x < y)
                {
                    return -1;
                }
                else if (x > y)
                {
                    return 1;
                }

                return 0;
            }
        }

        public LRUCache(int cacheItemCount, int bytesPerItem, bool readOnly = false, string cacheDir = "../tilecache")
        {
            Set(cacheItemCount, bytesPerItem, readOnly, cacheDir);
        }

        public static void Reset()
        {
            LRUCache<V>.m_handleCounter = 0;
            LRUCache<V>.m_sortId = 0;
        }

        // Bytes per item is used because limiting based on number of items is inaccurate in scenarios where the item sizes vary.
        // But the number of items is more useful than the maximum number of bytes.
        // Could atleast define a way for V to define it's expected deserialized size...
        private void Set(int cacheItemCount, int bytesPerItem = -1, bool readOnly = false, string cacheDir = "../tilecache")
        {
            this.m_cacheId = m_cacheIdGen++;

            FileInfo f = new FileInfo(cacheDir);
            m_cacheDir = f.FullName;

            m_readOnly = readOnly;
            m_lock = new object();

            m_cacheItemCount = cacheItemCount;
            m_lruDictionary = new Dictionary<long, V>();
            m_sortingDictionary = new SortedDictionary<long, long>(new KeySort());

            if (bytesPerItem < 0)
            {
                m_bytesPerItem = System.Runtime.InteropServices.Marshal.SizeOf(typeof(V));
            }
            else
            {
                m_bytesPerItem = bytesPerItem;
            }

            // Computed in int arithmetic when both values are int, so a large count times bytes
            // can overflow before it is widened.
            m_cacheSizeBytes = cacheItemCount * m_bytesPerItem;
        }


        public bool CacheBurstWrite
        {
            set
            {
                m_cacheBurstWrite = value;
            }
        }

        /// <summary>
        /// Handles are 32-bit and wrap after 2^32 adds. ClearCache keeps the counter, so new handles
        /// do not match handles already given out or files already on disk.
        /// </summary>
        public UInt32 AddItem(V value)
        {
            UInt32 key = GetKey();

            lock (m_lock)
            {
                m_lruDictionary.Add(key, value);

                long sortid = GetSortId();
                m_sortingDictionary.Add(sortid, key);
                value.SetSortId(sortid);
                value.SetCacheHandle(key);

                if (m_cacheItemCount != 0)
                {
                    if (m_cacheBurstWrite)
                    {
                        // Burst mode evicts nothing one item at a time. Once the count limit is
                        // reached it writes every item to disk and empties memory.
                        if (m_lruDictionary.Count * m_bytesPerItem >= m_cacheSizeBytes)
                        {
                            FlushToDisk();
                        }
                    }
                    else
                    {
                        // Evicts at most one item per add, so memory stays at the limit only when
                        // it starts at or under it.
                        ProcessCacheHelper(1);
                    }
                }
            }

            return key;
        }

        // Load item into cache, return
        // Potential optimization:
        //   1. O(log(n)) worst case removal of dictionary entry. Our guess is that cache hit % is what determines
        //      overall performance, in practice both sorted and hashed dictionary perform about the same, but the worst case of hashed is O(n) vs O(log(n)) for sorted. 
        //
        //      Solution: Could instead store a dictionary entry for each cache key, store age, and sorted alternative dictionary for age, storing cache keys as values.
        //      Could also possibly use a sorted dictionary for both (but then twice the key -> value lookups).
        public V GetItem(long handle)
        {
            V value = default(V);
            
            lock(m_lock)
            {
                if(m_lruDictionary.ContainsKey(handle))
                {
                    value = m_lruDictionary[handle];
                }

                bool loadedFromFile = false;
                // A missing handle, or a stored null, falls back to the file on disk. The value 1
                // matches the exclude tag used when the file was written.
                if (value == null)
                {
                    string cachePath = m_cacheDir + "/" + handle + ".json";
                    if (System.IO.File.Exists(cachePath))
                    {
                        value = Binarizer.FromBinary<V>(cachePath, 1);
                        loadedFromFile = true;
                    }
                }

                if (value == null)
                {
                    // This can happen when the cache is retained between engine tools sessions.
                    Log.Error("No value for handle " + handle);
                }
                else
                {
                    // A fresh sort id moves the item to the most-recently-used end. The old entry
                    // has to be removed first or the same handle would appear twice.
                    if (m_sortingDictionary.ContainsKey(value.GetSortId()))
                    {
                        m_sortingDictionary.Remove(value.GetSortId());
                    }

                    long sortId = GetSortId();
                    value.SetSortId(sortId);
                    m_sortingDictionary.Add(sortId, handle);

                    if (loadedFromFile)
                    {
                        m_lruDictionary[handle] = value;
                    }
                }

                // Note: Cache process step could remove cached version on disk - only do this if we're not cleaning up.
                if (loadedFromFile && !m_cacheBurstWrite)
                {
                    // Loading from disk can push the count one over the limit, so one older item
                    // is evicted.
                    ProcessCacheHelper(1);
                }
            }

            return value;
        }

        public void CopyCache(LRUCache<V> cache)
        {
            // Runs without taking either lock, and Add throws on a handle that already exists.
            Dictionary<long, V>.Enumerator enumerator = cache.m_lruDictionary.GetEnumerator();

            while (enumerator.MoveNext())
            {
                KeyValuePair<long, V> value = enumerator.Current;
                m_lruDictionary.Add(value.Key, value.Value);
            }
        }

        public void FlushToDisk()
        {
            lock(m_lock)
            {
                Dictionary<long, V>.Enumerator enumerator = m_lruDictionary.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    KeyValuePair<long, V> value = enumerator.Current;
                    Cache(value.Key, value.Value);
                }

                m_lruDictionary.Clear();
                m_sortingDictionary.Clear();
            }
        }

        public void ClearCache()
        {
            lock(m_lock)
            {
                m_lruDictionary.Clear();
                m_sortingDictionary.Clear();
            }
        }

        public void ClearCacheOnDisk()
        {
            if(System.IO.Directory.Exists(m_cacheDir))
            {
                System.IO.Directory.Delete(m_cacheDir, true);
            }
        }

        // Cache value to disk.
        protected void Cache(long handle, V value)
        {
            if(m_readOnly)
            {
                return;
            }

            if(!System.IO.Directory.Exists(m_cacheDir))
            {
                System.IO.Directory.CreateDirectory(m_cacheDir);
            }

            Binarizer.ToBinary(value, m_cacheDir + "/" + handle + ".json", 1);
        }

        // Remove the edges of the graph which constitute cacheItemCount / size
        // Cache the removed (those being older than the top cacheItemCount / size items) to disk, mapped to handle.
        protected void ProcessCacheHelper(int maxCleanUpCount = int.MaxValue)
        {
            // Evicts at most maxCleanUpCount of the oldest entries. When the count is at or under
            // the limit, cleanUps is 0 or less and nothing happens.
            int cleanUps = Math.Min(maxCleanUpCount, m_sortingDictionary.Count - m_cacheItemCount);
            if (cleanUps > 0)
            {
                SortedDictionary<long, long>.Enumerator enumerator = m_sortingDictionary.GetEnumerator();

                // Could cache this per thread.
                System.Collections.Generic.List<KeyValuePair<long, long>> list = new System.Collections.Generic.List<KeyValuePair<long, long>>();

                while (enumerator.MoveNext())
                {
                    list.Add(enumerator.Current);
                }

                for (int i = 0, count = Math.Min(cleanUps, list.Count); i < count; ++i)
                {
                    // A read-only cache skips the write in Cache, so it keeps in memory an item that
                    // has no file on disk to be read back from.
                    if (m_readOnly && !System.IO.File.Exists(m_cacheDir + "/" + list[i].Value + ".json"))
                    {
                        continue;
                    }
                    Cache(list[i].Value, m_lruDictionary[list[i].Value]);

                    m_lruDictionary.Remove(list[i].Value);
                    m_sortingDictionary.Remove(list[i].Key);
                }
            }
        }

        protected UInt32 GetKey()
        {
            return (UInt32)Interlocked.Increment(ref LRUCache<V>.m_handleCounter);
        }

        protected long GetSortId()
        {
            Interlocked.Increment(ref LRUCache<V>.m_sortId);
            return LRUCache<V>.m_sortId;
        }
    }
}
