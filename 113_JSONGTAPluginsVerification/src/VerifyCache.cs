/*
 * Process-wide map from a method key built by PluginSink to that method's PluginVerifyAttribute.
 * Add overwrites an existing key, and Get returns null on a miss, which the caller treats as not
 * cached.
 */
using System.Collections.Generic;

namespace JSON.GTA.Plugins.Verification
{
    class VerifyCache
    {
        static volatile Dictionary<string, PluginVerifyAttribute> PluginVerifyCache = new Dictionary<string, PluginVerifyAttribute>();

        internal static void Add(string key, PluginVerifyAttribute value)
        {
            if (!PluginVerifyCache.ContainsKey(key))
                PluginVerifyCache.Add(key, value);
            else
                PluginVerifyCache[key] = value;
        }

        internal static PluginVerifyAttribute Get(string key)
        {
            PluginVerifyAttribute retAttr = null;
            if (PluginVerifyCache.TryGetValue(key, out retAttr))
            {
                return retAttr;
            }
            else
                return null;
        }
    }
}
