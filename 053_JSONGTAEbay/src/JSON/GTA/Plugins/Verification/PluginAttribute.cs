/*
 * Uses .NET Remoting contexts to gate method calls on plugin objects behind a permission check.
 * PluginAttribute, placed on a context-bound class, asks for a context that holds a
 * PluginProperty, and that property wraps each object in a PluginSink. For every synchronous call,
 * the sink finds the PluginVerifyAttribute on the target method, caching it in VerifyCache, and
 * runs its provider before forwarding the call. A failed check shows a buy-or-cancel dialog and
 * then throws PluginExpiredException.
 */
using System;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;

namespace JSON.GTA.Plugins.Verification
{
    [AttributeUsage(AttributeTargets.Class,AllowMultiple=false,Inherited=false)]
    public class PluginAttribute : ContextAttribute
    {
       
        /// <summary>
        /// Uses the same value for both the product ID and the verification ID.
        /// </summary>
        public PluginAttribute(string extentId)
            : this(extentId,extentId)
        {
            
        }

        public PluginAttribute(string extentId, string verifyId)
            : base("Plugin")
        {
            this.ExtentId = extentId;
            this.VerifyId = verifyId;
        }

        /// <summary>
        /// 获取或设置产品id
        /// </summary>
        public string ExtentId { get; set; }

        /// <summary>
        /// 获取或设置验证唯一Id
        /// </summary>
        public string VerifyId { get; set; }

        public override void GetPropertiesForNewContext(IConstructionCallMessage ctorMsg)
        {
            ctorMsg.ContextProperties.Add(new PluginProperty());
        }
        /// <summary>
        /// Returning false when the caller's context lacks a PluginProperty makes the runtime build
        /// a new context. GetPropertiesForNewContext fills that context with one, so each instance
        /// ends up in a context with the property.
        /// </summary>
        public override bool IsContextOK(Context ctx, IConstructionCallMessage ctorMsg)
        {
            if (!(ctx.GetProperty("Plugin") is PluginProperty))
                return false;
            return true;
        }

        public override bool IsNewContextOK(Context newCtx)
        {
            if (!(newCtx.GetProperty("Plugin") is PluginProperty)) 
                return false;
            return true;
        }

    }

    class PluginProperty : IContextProperty, IContributeObjectSink
    {
        public string Name
        {
            get { return "Plugin"; }
        }

        public bool IsNewContextOK(Context newCtx)
        {
            if (!(newCtx.GetProperty("Plugin") is PluginProperty)) return false;
            return true;
        }

        public void Freeze(Context newContext)
        {
        }

        /// <summary>
        /// The runtime calls this for each object created in the context; the returned PluginSink
        /// sits in front of nextSink on that object's call chain.
        /// </summary>
        public IMessageSink GetObjectSink(MarshalByRefObject obj, IMessageSink nextSink)
        {
            return new PluginSink(obj, nextSink);
        }
    }

    class PluginSink: System.Runtime.Remoting.Messaging.IMessageSink
    {
        IMessageSink nextSink;
        MarshalByRefObject veriobj;

        public PluginSink(MarshalByRefObject veriobj, IMessageSink nextSink)
        {
            this.veriobj = veriobj;
            this.nextSink = nextSink;
        }

        /// <summary>
        /// Calls to methods without PluginVerifyAttribute pass straight through. Guarded calls are
        /// forwarded only after PreProcess succeeds, and a false result returns null instead of a
        /// reply message.
        /// </summary>
        public IMessage SyncProcessMessage(IMessage msg)
        {
            IMethodCallMessage callMsg = msg as IMethodCallMessage;

            PluginVerifyAttribute verifyAttr = GetAutoLoginAttr(ref callMsg);
            if (verifyAttr == null)
                return nextSink.SyncProcessMessage(callMsg);

            //验证处理
            bool b;
            b = this.PreProcess(ref callMsg, verifyAttr);
            if (b)
            {
                IMessage tempReturnMessage = nextSink.SyncProcessMessage(msg);
                IMethodReturnMessage message = tempReturnMessage as IMethodReturnMessage;

                PostProcess(msg as IMethodCallMessage, ref message);
                return message;
            }
            return null;
        }

        public MarshalByRefObject VeriObj
        {
            get { return this.veriobj; }
        }

        public IMessageSink NextSink
        {
            get { return this.nextSink; }
        }

        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            return this.nextSink.AsyncProcessMessage(msg, replySink);
        }

        bool PreProcess(ref IMethodCallMessage msg, PluginVerifyAttribute verifyAttr)
        {
            if (verifyAttr.CheckPluginPermission)
            {
                // Indexing [0] assumes the object's own type carries PluginAttribute, since the
                // lookup does not search base classes; its ExtentId feeds the purchase link.
                PluginAttribute createPluginAttr = veriobj.GetType().GetCustomAttributes(typeof(PluginAttribute), false)[0] as PluginAttribute;
                if (verifyAttr.VerifyProviderType == null)
                    return false;

                // When the provider rejects the object, the user is told the feature is not
                // licensed and offered Buy or Cancel. Buy opens the purchase page for ExtentId,
                // parsed as a Guid. With either choice, the exception then aborts the call.
                if (!verifyAttr.VerifyProvider.Verify(this.veriobj))
                {
                
                    string result = MessageBoxHelper.ShowDialogWindow("无权限使用此功能", "如果要使用此功能，请先购买。", new[] { "购买", "取消" }, "购买", "取消");
                    if (result == "购买")
                    {
                        ProcessHelper.OpenUri(WebUtility.GetBuyUri(new Guid(createPluginAttr.ExtentId)));
                    }

                    throw new PluginExpiredException();
                }
            }
            return true;
        }

        void PostProcess(IMethodCallMessage iMethodCallMessage, ref IMethodReturnMessage mrm)
        {
        }

        /// <summary>
        /// Resolves the attribute for the called method. Only found attributes are cached, so
        /// methods without one are looked up by reflection on every call.
        /// </summary>
        PluginVerifyAttribute GetAutoLoginAttr(ref IMethodCallMessage msg)
        {
            System.Type ownType = this.veriobj.GetType();
            MethodBase mb = msg.MethodBase;
            string key = GetMethodKey(ownType, mb.Name, mb.GetParameters());
            PluginVerifyAttribute cache = VerifyCache.Get(key);
            if (cache != null)
            {
                return cache;
            }

            // MethodSignature holds the parameter types, which pick the right public overload on
            // the object's own type. GetCustomAttributes with inherit true also finds the
            // attribute on overridden base methods.
            mb = GetMethods(ownType, msg.MethodName, msg.MethodSignature);
            if (mb != null)
            {
                PluginVerifyAttribute[]  attrs = (PluginVerifyAttribute[])mb.GetCustomAttributes(typeof(PluginVerifyAttribute), true);

                if (attrs != null && attrs.Length > 0)
                {
                    //增加缓存
                    VerifyCache.Add(key, attrs[0]);
                    return attrs[0];
                }
                else
                    return null;
            }

            return null;
        }


        MethodInfo GetMethods(System.Type ownType, string methodName, object args)
        {
            System.Type[] targs = null;
            if (args != null)
            {
                targs = args as System.Type[];
            }
            else
            {
                targs = new System.Type[] { };
            }

            return ownType.GetMethod(methodName, targs, null);
        }

        /// <summary>
        /// Builds the cache key by concatenating the type GUID, the method name, the parameter
        /// count and then each parameter type's GUID. For example, Save(string) gives typeGuid +
        /// "Save" + "1" + stringGuid, so overloads get distinct keys.
        /// </summary>
        string GetMethodKey(System.Type ownType, string methodName, ParameterInfo[] args)
        {

            string tempKey = ownType.GUID.ToString() + methodName;

            if (args != null)
            {
                tempKey += args.Length.ToString();

                for (int i = 0; i < args.Length; i++)
                {
                    tempKey += args[i].ParameterType.GUID.ToString();
                }
            }
            return tempKey;
        }
    }
}
