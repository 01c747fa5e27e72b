/*
 * Reads the PluginAttribute declared directly on an object's type, ignoring base classes, and
 * returns the first one or null when there is none; DefaultVerifyProvider uses its VerifyId as the
 * module id.
 */
using System;
using System.Reflection;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 验证助手
    /// </summary>
    public class VerifyUtility
    {
        /// <summary>
        /// 获取插件验证参数
        /// </summary>
        /// <param name="verifyOjb">验证对象</param>
        /// <returns>插件验证参数</returns>
        public static PluginAttribute GetVeriyAttribute(object verifyOjb)
        {
            //先从类上拿授权特性
            Object[] attrs = verifyOjb.GetType().GetCustomAttributes(typeof(PluginAttribute), false);
            if (attrs != null && attrs.Length > 0)
            {
                PluginAttribute attr = attrs[0] as PluginAttribute;
                return attr;
            }

            return null;
        }
    }
}
