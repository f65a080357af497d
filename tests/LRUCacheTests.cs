/*
 * Checks how LRUCache spills items to disk with a two-item capacity. Least recently used items are
 * written as handle-named .json files in the cache folder and read back when asked for. Burst
 * writing saves every item at once, and a read-only cache creates no folder. Each test resets the
 * cache type first and deletes its folder afterwards.
 */
using System;
using System.IO;
using GameUtils;
using Xunit;

public class LRUCacheTests : IDisposable
{
    readonly string m_dir = Path.Combine(Path.GetTempPath(), "lru-" + Guid.NewGuid().ToString("N"));

    public LRUCacheTests()
    {
        LRUCache<Tile>.Reset();
    }

    public void Dispose()
    {
        if (Directory.Exists(m_dir))
        {
            Directory.Delete(m_dir, true);
        }
    }

    [Fact]
    public void KeepsRecentItemsAndReadsSpilledOnesBack()
    {
        var cache = new LRUCache<Tile>(2, 1, false, m_dir);
        uint first = cache.AddItem(new Tile { m_depth = 1 });
        uint second = cache.AddItem(new Tile { m_depth = 2 });
        // Reading the first item makes it the most recent, so adding a third item spills the
        // second, not the first.
        Assert.Equal(1u, cache.GetItem(first).m_depth);
        uint third = cache.AddItem(new Tile { m_depth = 3 });

        Assert.True(File.Exists(Path.Combine(m_dir, second + ".json")));
        Assert.False(File.Exists(Path.Combine(m_dir, first + ".json")));

        // Reading the spilled item back restores it under its old handle and in turn spills the
        // first item, now the least recent.
        Tile reloaded = cache.GetItem(second);
        Assert.Equal(2u, reloaded.m_depth);
        Assert.Equal(second, reloaded.GetCacheHandle());
        Assert.True(File.Exists(Path.Combine(m_dir, first + ".json")));
        Assert.Equal(3u, cache.GetItem(third).m_depth);
        Assert.Equal(1u, cache.GetItem(first).m_depth);

        // After ClearCache, the first item's file is still on disk, and the cache reads the item
        // from it.
        cache.ClearCache();
        cache.AddItem(new Tile { m_depth = 9 });
        Assert.Equal(1u, cache.GetItem(first).m_depth);
    }

    [Fact]
    public void BurstWriteFlushesEverythingAndReadOnlyCacheWritesNothing()
    {
        var burst = new LRUCache<Tile>(2, 1, false, m_dir);
        burst.CacheBurstWrite = true;
        uint a = burst.AddItem(new Tile { m_depth = 4 });
        uint b = burst.AddItem(new Tile { m_depth = 5 });
        Assert.True(File.Exists(Path.Combine(m_dir, a + ".json")) && File.Exists(Path.Combine(m_dir, b + ".json")));
        Assert.Equal(5u, burst.GetItem(b).m_depth);

        string readOnlyDir = Path.Combine(m_dir, "ro");
        // A read-only cache with capacity one never creates its folder, yet it still returns the
        // evicted item.
        var readOnly = new LRUCache<Tile>(1, 1, true, readOnlyDir);
        uint six = readOnly.AddItem(new Tile { m_depth = 6 });
        readOnly.AddItem(new Tile { m_depth = 7 });
        Assert.False(Directory.Exists(readOnlyDir));
        Assert.Equal(6u, readOnly.GetItem(six).m_depth);
    }
}
