/*
 * Marks a class as a plugin and ties it to .NET Remoting contexts. When a context-bound instance
 * is created, an existing context is accepted only if it already holds a "Plugin" property.
 * Otherwise a new context is built, this attribute adds a PluginProperty to it, and that
 * property's sink then screens method calls. ExtentId names the installed package and VerifyId the
 * module whose permission is checked.
 */
using System;
using System.Runtime.Remoting.Contexts;

namespace JSON.GTA.Plugins.Verification
{
    [AttributeUsage(AttributeTargets.Class,Inherited=false,AllowMultiple=false)]
    public class PluginAttribute : ContextAttribute
    {
        /// <summary>
        /// With one id, the same value serves as both the package id and the permission id.
        /// </summary>
        public PluginAttribute(string extentId)
            :this(extentId,extentId)
        {

        }

        public PluginAttribute(string extentId, string verifyId)
            : base("Plugin")
        {
            this.ExtentId = extentId;
            this.VerifyId = verifyId;
        }

        public override void GetPropertiesForNewContext(System.Runtime.Remoting.Activation.IConstructionCallMessage ctorMsg)
        {
            ctorMsg.ContextProperties.Add(new PluginProperty());
        }

        public override bool IsContextOK(Context ctx, System.Runtime.Remoting.Activation.IConstructionCallMessage ctorMsg)
        {
            PluginProperty prop = ctx.GetProperty("Plugin") as PluginProperty;

            if (prop == null)
                return false;

            return true;
        }

        public override bool IsNewContextOK(Context newCtx)
        {
            PluginProperty prop = newCtx.GetProperty("Plugin") as PluginProperty;

            if (prop == null)
                return false;

            return true;
        }

        public string ExtentId { get; set; }

        public string VerifyId
        {
            get;
            set;
        }
    }
}
