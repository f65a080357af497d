/*
 * Lets a cached item carry its assigned handle and recency sort id.
 */
namespace GameUtils
{
    public interface ILRUCacheItem
    {
        long GetCacheHandle();

        void SetCacheHandle(long handle);

        long GetSortId();

        void SetSortId(long elevation);
    }
}
