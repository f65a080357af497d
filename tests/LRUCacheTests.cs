using System;
using System.IO;
using GameUtils;
using Xunit;

public class LRUCacheTests : IDisposable
{
    public class Tile : ILRUCacheItem
    {
        public long m_handle;
        public long m_sortId;
        public string m_payload;

        public long GetCacheHandle() { return m_handle; }
        public void SetCacheHandle(long handle) { m_handle = handle; }
        public long GetSortId() { return m_sortId; }
        public void SetSortId(long elevation) { m_sortId = elevation; }
    }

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
        uint first = cache.AddItem(new Tile { m_payload = "first" });
        uint second = cache.AddItem(new Tile { m_payload = "second" });
        Assert.Equal("first", cache.GetItem(first).m_payload);
        uint third = cache.AddItem(new Tile { m_payload = "third" });

        Assert.True(File.Exists(Path.Combine(m_dir, second + ".json")));
        Assert.False(File.Exists(Path.Combine(m_dir, first + ".json")));

        Tile reloaded = cache.GetItem(second);
        Assert.Equal("second", reloaded.m_payload);
        Assert.Equal(second, reloaded.GetCacheHandle());
        Assert.True(File.Exists(Path.Combine(m_dir, first + ".json")));
        Assert.Equal("third", cache.GetItem(third).m_payload);
        Assert.Equal("first", cache.GetItem(first).m_payload);
    }

    [Fact]
    public void BurstWriteFlushesEverythingAndReadOnlyCacheWritesNothing()
    {
        var burst = new LRUCache<Tile>(2, 1, false, m_dir);
        burst.CacheBurstWrite = true;
        uint a = burst.AddItem(new Tile { m_payload = "a" });
        uint b = burst.AddItem(new Tile { m_payload = "b" });
        Assert.True(File.Exists(Path.Combine(m_dir, a + ".json")) && File.Exists(Path.Combine(m_dir, b + ".json")));
        Assert.Equal("b", burst.GetItem(b).m_payload);

        string readOnlyDir = Path.Combine(m_dir, "ro");
        var readOnly = new LRUCache<Tile>(1, 1, true, readOnlyDir);
        readOnly.AddItem(new Tile { m_payload = "x" });
        readOnly.AddItem(new Tile { m_payload = "y" });
        Assert.False(Directory.Exists(readOnlyDir));
    }
}
