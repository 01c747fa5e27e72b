/*
 * Returns the PluginAttribute declared directly on the object's own type, or null when there is
 * none; base classes are not searched.
 */
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting;
using System.Reflection;

namespace JSON.GTA.Plugins.Verification
{
    public class VerifyUtility
    {
        public static PluginAttribute GetVeriyAttribute(object verifyOjb)
        {
            object[] attrs = verifyOjb.GetType().GetCustomAttributes(typeof(PluginAttribute), false);

            return (attrs != null && attrs.Length > 0) ? (attrs[0] as PluginAttribute) : null;
        }
    }

  
}
