/*
 * Context property named "Plugin" that wraps each object's sink chain in a PluginSink, so method
 * calls on plugins in that context pass through verification.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 插件属性类(拦截处理的实现)
    /// </summary>
    class PluginProperty : IContextProperty, IContributeObjectSink
    {

        public string Name
        {
            // Must match the name PluginAttribute and this class look up with GetProperty.
            get { return "Plugin"; }
        }

        public bool IsNewContextOK(Context newCtx)
        {
            PluginProperty prop = newCtx.GetProperty("Plugin") as PluginProperty;
            if (prop == null)
                return false;
            return true;
        }

        public void Freeze(Context newContext)
        {

        }

        public IMessageSink GetObjectSink(MarshalByRefObject obj, IMessageSink nextSink)
        {
            // The sink keeps the target object so it can read that object's type attributes.
            return new PluginSink(obj, nextSink);
        }
    }
}
