/*
 * Intercepts synchronous method calls on a plugin object and checks the license before letting
 * them through. SyncProcessMessage finds the PluginVerifyAttribute on the called method, using
 * VerifyCache keyed by type and signature. Calls without the attribute go straight to the next
 * sink. For marked methods, PreProcess asks the attribute's verify provider about the plugin
 * object; on refusal it shows a purchase dialog and throws PluginExpiredException. Asynchronous
 * calls are forwarded with no check.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Reflection;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 插件消息槽
    /// </summary>
    class PluginSink : IMessageSink
    {
        IMessageSink nextSink;

        MarshalByRefObject veriobj;
        /// <summary>
        /// 验证对象
        /// </summary>
        public MarshalByRefObject VeriObj
        {
            get
            {
                return veriobj;
            }
        }

        /// <summary>
        /// 初始化插件拦截器
        /// </summary>
        /// <param name="nextSink"></param>
        public PluginSink(MarshalByRefObject veriobj, IMessageSink nextSink)
        {
            this.veriobj = veriobj;
            this.nextSink = nextSink;
        }

        /// <summary>
        /// 下一个消息槽
        /// </summary>
        public IMessageSink NextSink
        {
            get
            {
                return nextSink;
            }
        }

        public IMessage SyncProcessMessage(IMessage msg)
        {
            IMethodCallMessage imsg = msg as IMethodCallMessage;
            // The lookup runs on every call; only methods that have the attribute are cached, so
            // unmarked methods go through reflection each time.
            PluginVerifyAttribute verifyAttr = GetAutoLoginAttr(ref imsg);
            if (verifyAttr == null)
            {
                return nextSink.SyncProcessMessage(imsg);
            }

            // When PreProcess returns false, null is returned and the call never reaches the
            // object.
            if (PreProcess(ref imsg, verifyAttr))
            {
                // The original message is forwarded after the check passes.
                IMessage retMsg = nextSink.SyncProcessMessage(msg);

                IMethodReturnMessage mrm = retMsg as IMethodReturnMessage;

                PostProcess(msg as IMethodCallMessage, ref mrm);

                return mrm;
            }
            return null;
        }

        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            IMessageCtrl mctrl = nextSink.AsyncProcessMessage(msg, replySink);
            return mctrl;
        }


        void PostProcess(IMethodCallMessage iMethodCallMessage, ref IMethodReturnMessage mrm)
        {
        }

        bool PreProcess(ref IMethodCallMessage msg, PluginVerifyAttribute verifyAttr)
        {
            // With CheckPluginPermission false, the call is allowed without asking the provider.
            if (verifyAttr.CheckPluginPermission)
            {
                Type type = veriobj.GetType();
                // Indexing [0] needs the plugin type to declare PluginAttribute itself.
                PluginAttribute plugAttr = type.GetCustomAttributes(typeof(PluginAttribute), false)[0] as PluginAttribute;

                if (verifyAttr.VerifyProviderType == null)
                {
                    return false;
                }

                if (!verifyAttr.VerifyProvider.Verify(veriobj))
                {
                    // If the user picks the buy button, the purchase page for the plugin's
                    // ExtentId opens; the exception is thrown either way.
                    string strClick = MessageBoxHelper.ShowDialogWindow("无权限使用此功能", "如果要使用此功能，请先购买。", new string[] { "购买", "取消" }, "购买", "取消");
                    if (strClick == "购买")
                    {
                        WebUtility.OpenUrl(WebUtility.GetBuyUri(new Guid(plugAttr.ExtentId)));
                    }
                    throw new PluginExpiredException();
                }
            }

            return true;
        }


        /// <summary>
        /// 获取方法上的插件验证特性
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private PluginVerifyAttribute GetAutoLoginAttr(ref IMethodCallMessage msg)
        {
            Type ownType = veriobj.GetType();

            MethodBase method = msg.MethodBase;
            //加入缓存
            string className = GetMethodKey(ownType, method.Name, method.GetParameters());
            PluginVerifyAttribute verifyAttr = VerifyCache.Get(className);
            if (verifyAttr != null)
            {
                return verifyAttr;
            }

            // The method is resolved by the call's name and signature types; a null signature
            // searches for a parameterless overload.
            method = GetMethods(ownType, msg.MethodName, msg.MethodSignature);
            if (method != null)
            {
                // Inherited attributes count, and only the first is used and cached; the cached
                // attribute also holds the provider instance, so its license state carries over to
                // later calls.
                PluginVerifyAttribute[] attr = method.GetCustomAttributes(typeof(PluginVerifyAttribute), true) as PluginVerifyAttribute[];
                if (attr != null && attr.Length > 0)
                {
                    VerifyCache.Add(className, attr[0]);
                    return attr[0];
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// 获取方法
        /// </summary>
        /// <param name="ownType">要查找的对象</param>
        /// <param name="methodName">方法名</param>
        /// <param name="args">参数类型</param>
        /// <returns></returns>
        private MethodInfo GetMethods(Type ownType, string methodName, object args)
        {
            Type[] ts = null;
            if (args != null)
            {
                ts = args as Type[];
            }
            else
            {
                ts = new Type[0];
            }
            MethodInfo method = ownType.GetMethod(methodName, ts, null);
            return method;
        }

        private string GetMethodKey(Type ownType, string methodName, ParameterInfo[] args)
        {
            // Type.GUID is used here, not the type name.
            string key = ownType.GUID.ToString() + methodName;
            if (args != null)
            {
                key += args.Length.ToString();
                for (int i = 0; i < args.Length; i++)
                {
                    key += args[i].ParameterType.GUID.ToString();
                }
            }
            return key;
        }
    }
}
