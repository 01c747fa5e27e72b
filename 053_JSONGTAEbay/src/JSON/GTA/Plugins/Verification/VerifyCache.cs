/*
 * A static map, shared across the process, from the method keys PluginSink builds to their
 * PluginVerifyAttribute, so reflection runs once per guarded method.
 */
using System.Collections.Generic;

namespace JSON.GTA.Plugins.Verification
{
    class VerifyCache
    {
        static volatile Dictionary<string, PluginVerifyAttribute> PluginVerifyCache = new Dictionary<string, PluginVerifyAttribute>();
        internal static void Add(string key, PluginVerifyAttribute value)
        {
            // A duplicate key overwrites the stored attribute instead of throwing.
            if (!PluginVerifyCache.ContainsKey(key))
            {
                PluginVerifyCache.Add(key, value);
            }
            else
            {
                PluginVerifyCache[key] = value;
            }

        }

        internal static PluginVerifyAttribute Get(string key)
        {
            PluginVerifyAttribute ret = null;
            // An unknown key yields null, which PluginSink treats as not yet cached.
            if (PluginVerifyCache.TryGetValue(key, out ret))
            {
                return ret;
            }
            return null;
        }

    }
}
