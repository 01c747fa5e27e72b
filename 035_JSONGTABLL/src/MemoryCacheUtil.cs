/*
 * Wraps the process-wide MemoryCache.Default with key checks and a helper that builds expiration
 * policies. Adding goes through CreatePolicy, and reading checks presence and type before casting.
 * Removal and clearing act on the default cache directly, so every caller in the process shares
 * the same entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;

namespace JSON.GTA.BLL
{
    /// <summary>
    ///     An utility class for <see cref="T:System.Runtime.Caching.MemoryCache"/> wrapper.
    ///     http://stackoverflow.com/questions/7469828/example-using-net-4-system-runtime-caching-memorycache
    /// </summary>
    public static class MemoryCacheUtil
    {
        /// <summary>
        /// 确定 <see cref="T:System.Runtime.Caching.MemoryCache" /> 是否包含具有指定键的缓存项。
        /// </summary>
        /// <param name="key">缓存项的唯一标识符。</param>
        /// <returns>如果缓存中存在具有 key 参数指定的键的缓存项，则为 true；否则为 false。</returns>
        public static bool Contains(string key)
        {
            return MemoryCache.Default.Contains(key);
        }

        /// <summary>
        /// 将数据添加到缓存
        /// </summary>
        /// <param name="key"></param>
        /// <param name="cachePopulate"></param>
        /// <param name="slidingExpiration"></param>
        /// <param name="absoluteExpiration"></param>
        /// <returns></returns>
        public static bool AddCacheItem<T>(string key, Func<T> cachePopulate, TimeSpan? slidingExpiration = null,
                                          DateTime? absoluteExpiration = null)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentException("无效的缓存KEY");

            // The populate delegate runs on every call, even when the key already exists; in that
            // case MemoryCache.Add returns false and keeps the existing entry.
            var data = cachePopulate();
            var cacheItem = new CacheItem(key, data);
            var policy =CreatePolicy(slidingExpiration, absoluteExpiration);

            return MemoryCache.Default.Add(cacheItem, policy);
        }

        /// <summary>
        /// 从具有指定键的缓存项中获取数据。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">缓存项的唯一标识符。</param>
        /// <returns>作为泛型类型 (T) 的项。 如果缓存项不存在，则为 null。</returns>
        public static T GetCacheItem<T>(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentException("无效的缓存KEY");

            // A missing key throws here instead of returning a default value, so callers need
            // Contains first when absence is expected.
            if (!MemoryCache.Default.Contains(key))
                throw new ArgumentException("无效的缓存KEY");

            // The type is checked before the cast, so a stored value of another type raises
            // ArgumentException instead of InvalidCastException.
            if (!(MemoryCache.Default[key] is T))
                throw new ArgumentException("未找到所需类型数据!");
            return (T)MemoryCache.Default[key];
        }

        /// <summary>
        /// 创建缓存策略
        /// </summary>
        /// <param name="slidingExpiration">滑动缓存时间</param>
        /// <param name="absoluteExpiration">绝对缓存时间</param>
        /// <returns></returns>
        public static CacheItemPolicy CreatePolicy(TimeSpan? slidingExpiration,
                                            DateTime? absoluteExpiration)
        {
            var policy = new CacheItemPolicy();
            // Only one expiration is applied. An absolute time wins and the sliding span is
            // ignored whenever both are given; with neither, this policy sets no expiration.
            if (absoluteExpiration.HasValue)
                policy.AbsoluteExpiration = absoluteExpiration.Value;
            else if (slidingExpiration.HasValue)
                policy.SlidingExpiration = slidingExpiration.Value;
            policy.Priority = CacheItemPriority.Default;

            return policy;
        }

        /// <summary>
        /// 从 <see cref="T:System.Runtime.Caching.MemoryCache" /> 移除指定的缓存项。
        /// </summary>
        /// <param name="key">缓存项的唯一标识符。</param>
        public static void RemoveCacheItem(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentException("无效的KEY");

            // Removing an absent key does nothing instead of throwing.
            if (MemoryCache.Default.Contains(key))
            {
                MemoryCache.Default.Remove(key);
            }
        }

        /// <summary>
        /// 清空所有缓存
        /// </summary>
        public static void ClearCache()
        {
            // Keys are copied into a list first, so the cache is not changed while it is being
            // enumerated.
            var cacheKeys = MemoryCache.Default.Select(kvp => kvp.Key).ToList();

            foreach (string cacheKey in cacheKeys)
            {
                MemoryCache.Default.Remove(cacheKey);
            }
        }
    }
}
