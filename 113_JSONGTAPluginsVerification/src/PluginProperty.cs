/*
 * Context property named "Plugin" that PluginAttribute adds to new contexts. For each object in
 * such a context the runtime asks it for an object sink, and the PluginSink it returns wraps that
 * object and the next sink so calls pass through verification.
 */
using System;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;

namespace JSON.GTA.Plugins.Verification
{
    class PluginProperty : IContextProperty, IContributeObjectSink
    {
        public PluginProperty()
        {
        }

        public string Name
        {
            get { return "Plugin"; }
        }

        public bool IsNewContextOK(System.Runtime.Remoting.Contexts.Context newCtx)
        {
            PluginProperty prop = newCtx.GetProperty("Plugin") as PluginProperty;

            if (prop == null)
                return false;

            return true;
        }

        public void Freeze(Context newContext)
        {

        }
    

        public System.Runtime.Remoting.Messaging.IMessageSink GetObjectSink(MarshalByRefObject obj, System.Runtime.Remoting.Messaging.IMessageSink nextSink)
        {
            return new PluginSink(obj,nextSink);
        }
    }
}
