/*
 * Marks a plugin class and, as a remoting ContextAttribute, places each new instance of a
 * ContextBoundObject plugin in a context that carries a PluginProperty. When activation finds the
 * current context lacks a property named "Plugin", the runtime builds a new context with the
 * property added here. That property then installs PluginSink to intercept calls. ExtentId
 * identifies the plugin, and VerifyId, defaulting to ExtentId, is the module id the verifier
 * checks.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Contexts;


namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 插件标记(类名上)，用于描述插件属性，以及插件上下文信息，继承Context实现插件上下文功能
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PluginAttribute : ContextAttribute
    {
        /// <summary>
        /// 插件信息
        /// </summary>
        /// <param name="extentId">插件身份标识，在模块系统中唯一</param>
        public PluginAttribute(string extentId)
            : this(extentId, extentId)
        {

        }

        /// <summary>
        /// 插件标记(类型上)
        /// </summary>
        /// <param name="extentId">插件标记ID</param>
        /// <param name="verifyId">验证Id</param>
        public PluginAttribute(string extentId, string verifyId)
            : base("Plugin")
        {
            ExtentId = extentId;
            VerifyId = verifyId;
        }

        /// <summary>
        /// 插件身份标识，在模块系统中唯一
        /// </summary>
        public string ExtentId { get; set; }

        /// <summary>
        /// 用于验证的ID
        /// </summary>
        public string VerifyId { get; set; }

        public override void GetPropertiesForNewContext(IConstructionCallMessage ctorMsg)
        {
            ctorMsg.ContextProperties.Add(new PluginProperty());
        }

        /// <summary>
        /// Reusing the current context is allowed only when it already has the Plugin property;
        /// otherwise activation creates a new one.
        /// </summary>
        public override bool IsContextOK(Context ctx, IConstructionCallMessage ctorMsg)
        {

            PluginProperty prop = ctx.GetProperty("Plugin") as PluginProperty;
            if (prop == null)
            {
                return false;
            }
            return true;
        }

        public override bool IsNewContextOK(Context newCtx)
        {
            PluginProperty prop = newCtx.GetProperty("Plugin") as PluginProperty;
            if (prop == null)
                return false;
            return true;

        }
    }
}
