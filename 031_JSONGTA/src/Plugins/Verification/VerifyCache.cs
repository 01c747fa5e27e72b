/*
 * Process-wide memo from a method key, built by PluginSink.GetMethodKey, to the
 * PluginVerifyAttribute found on that method. Keeping the same attribute instance matters because
 * the attribute owns the verify provider. Reusing it keeps that provider's license and refresh
 * timer across calls.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 插件验证备忘录
    /// </summary>
    class VerifyCache
    {
        /// <summary>
        /// 插件验证备忘录
        /// </summary>
        volatile static Dictionary<string, PluginVerifyAttribute> PluginVerifyCache = new Dictionary<string, PluginVerifyAttribute>();

        internal static void Add(string key, PluginVerifyAttribute value)
        {
            // A duplicate key overwrites the existing entry instead of throwing.
            if (!PluginVerifyCache.ContainsKey(key))
            {
                PluginVerifyCache.Add(key, value);
            }
            else
            {
                PluginVerifyCache[key] = value;
            }
        }

        /// <summary>
        /// 尝试获取PluginVerifyAttribute
        /// </summary>
        /// <param name="key">Type的GUID</param>
        /// <returns>如有则返回PluginVerifyAttribute,否则返回null</returns>
        internal static PluginVerifyAttribute Get(string key)
        {
            PluginVerifyAttribute value = null;
            //存在则返回
            if (PluginVerifyCache.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
