/*
 * Screens synchronous calls to a plugin object. Each call's method is checked for a
 * PluginVerifyAttribute, found through VerifyCache by a key built from the type and parameter
 * types; calls without one go straight to the next sink. With one, PreProcess runs the install and
 * permission checks or a custom provider. On success, parts are composed once and the call
 * proceeds; on failure, null is returned and the method does not run. Asynchronous calls are
 * passed on unchecked.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Reflection;
using JSON.GTA.Utilities;

namespace JSON.GTA.Plugins.Verification
{
    class PluginSink : IMessageSink
    {
        IMessageSink nextSink;
        /// <summary>
        /// The intercepted object; its runtime type supplies both the PluginAttribute ids and the
        /// method lookup.
        /// </summary>
        MarshalByRefObject veriobj;

        public PluginSink(MarshalByRefObject veriobj, IMessageSink nextSink)
        {
            this.veriobj = veriobj;
            this.nextSink = nextSink;

        }

        public IMessage SyncProcessMessage(IMessage msg)
        {
            IMethodCallMessage mcm = msg as IMethodCallMessage;

            PluginVerifyAttribute verifyAttr = GetAutoLoginAttr(ref mcm);

            if (verifyAttr != null)
            {
                if (PreProcess(ref mcm, verifyAttr))
                {
                    IPluginHelper helper = veriobj as IPluginHelper;
                    //进行装配
                    if (helper != null && helper.ShouldComposeParts)
                    {
                        // The flag is cleared before composing, so a verified call made during
                        // composition does not compose again.
                        helper.ShouldComposeParts = false;
                        helper.ComposeParts();
                    }

                    IMessage imsg = nextSink.SyncProcessMessage(msg);//接到返回消息

                    if ((imsg as ReturnMessage) != null)
                    {
                        Exception ex = (imsg as ReturnMessage).Exception;
                    }
                    IMethodReturnMessage mrm = imsg as IMethodReturnMessage;
                    PostProcess(msg as IMethodCallMessage, ref mrm);
                    return mrm;

                }
                else
                {
                    return null;
                }
            }
            else
            {
                return nextSink.SyncProcessMessage((IMessage)mcm);
            }
        }

        public MarshalByRefObject VeriObj { get { return veriobj; } }

        public IMessageSink NextSink { get { return nextSink; } }

        public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
        {
            IMessageCtrl imc = nextSink.AsyncProcessMessage(msg, replySink);
            return imc;
        }

        private bool PreProcess(ref IMethodCallMessage msg, PluginVerifyAttribute verifyAttr)
        {
            // Both flags off means no check is needed. A provider-form attribute leaves
            // CheckPluginInstall true, so it does not stop here.
            if (!verifyAttr.CheckPluginInstall && !verifyAttr.CheckPluginPermission)
              return true;//不进行任何下载安装操作

            Type classType = veriobj.GetType();
            // The plugin class must carry a PluginAttribute; without one, indexing the empty
            // attribute array throws.
            PluginAttribute pluginAttr = classType.GetCustomAttributes(typeof(PluginAttribute), false)[0] as PluginAttribute;
            if (verifyAttr.VerifyProviderType == null)
            {
                // Without a provider, permission against VerifyId is checked first, so a user
                // without it is not asked to download; then the package named by ExtentId must be
                // installed. A plain [PluginVerify] runs both checks.
                if (!verifyAttr.CheckPluginPermission || PluginVerifyCore.CheckPermission(pluginAttr.VerifyId))
                {
                    if (verifyAttr.CheckPluginInstall && !PluginVerifyCore.CheckPluginPackage(veriobj, pluginAttr.ExtentId))
                        return false;
                    IPluginHelper helper = veriobj as IPluginHelper;
                    //进行装配
                    if (helper != null && helper.ShouldComposeParts)
                    {
                        helper.ShouldComposeParts = false;
                        helper.ComposeParts();
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A provider replaces both built-in checks; when it refuses, OfferPurchase throws,
                // so true is returned only after Verify passes.
                if (!verifyAttr.VerifyProvider.Verify(veriobj))
                {
                    OfferPurchase(pluginAttr);
                }
            }

            return true;
        }

        /// <summary>
        /// 无权限：提示购买（窗口在其自己的方法里，没有 WPF 的运行时只在到达这里时才失败）
        /// </summary>
        private static void OfferPurchase(PluginAttribute pluginAttr)
        {
                {
                    // The user may choose to buy, but whatever the choice, the exception at the
                    // end refuses the call.
                    string title = "无权限使用此功能";
                    string message = "如果要使用此功能，请先购买。";
                    string[] buttons = new string[] { "购买", "取消" };
                    string opResult;
                    opResult = JSON.GTA.ControlLibrary.MessageBoxHelper.ShowDialogWindow(title, message, buttons, buttons[0], buttons[1]);
                    if (opResult == "购买")
                    {
                        // The PluginBuyUrl app setting must be present; any {0} placeholder in it
                        // receives the extent id.
                        WebUtil.OpenUrl(string.Format(System.Configuration.ConfigurationManager.AppSettings["PluginBuyUrl"].ToString(), pluginAttr.ExtentId));
                    }
                    
                    throw new JSON.GTA.Exceptions.PluginExpiredException();
                }
        }

        private void PostProcess(IMethodCallMessage iMethodCallMessage, ref IMethodReturnMessage mrm)
        {

        }

        /// <summary>
        /// A cache hit skips reflection. On a miss, the method is resolved by name and the
        /// message's signature on the object's runtime type, and its PluginVerifyAttribute is read,
        /// including inherited ones. Only methods that have one are cached, so undecorated methods
        /// are resolved again on every call.
        /// </summary>
        private PluginVerifyAttribute GetAutoLoginAttr(ref IMethodCallMessage msg)
        {
            Type classType = this.veriobj.GetType();
            MethodBase method = msg.MethodBase;
            string key = GetMethodKey(classType, method.Name, method.GetParameters());
            PluginVerifyAttribute retVerifyId = VerifyCache.Get(key);
            if (retVerifyId != null)
                return retVerifyId;
            
            method = this.GetMethods(classType, msg.MethodName, msg.MethodSignature);
            if (method != null)
            {
                PluginVerifyAttribute[] attrs = method.GetCustomAttributes(typeof(PluginVerifyAttribute), true) as PluginVerifyAttribute[];
                if (attrs != null && attrs.Length > 0)
                {
                    VerifyCache.Add(key, attrs[0]);
                    return attrs[0];
                }
                    
                else
                    return null;

            }
            return null;
        }


        /// <summary>
        /// A null signature is treated as no parameters; the lookup covers public methods and
        /// returns null when none matches.
        /// </summary>
        private MethodInfo GetMethods(Type ownType, string methodName, object args)
        {
            Type[] parms = null;
            if (args != null)
            {
                parms = args as Type[];
            }
            else
            {
                parms = new Type[] { };
            }
            MethodInfo methodInfo = ownType.GetMethod(methodName, parms, null);
            return methodInfo;


        }

        /// <summary>
        /// 根据类型、方法名和参数列表生成方法的缓存键
        /// </summary>
        private string GetMethodKey(Type ownType, string methodName, ParameterInfo[] args)
        {
            // The key joins the type GUID, the method name, the parameter count and each parameter
            // type's GUID. For Run(int) that is the type's GUID, "Run", "1", then Int32's GUID, so
            // overloads get distinct keys.
            string methodKey = ownType.GUID+ methodName;
            if (args != null)
            {
                methodKey += args.Length.ToString();
                for (int i = 0; i < args.Length; i++)
                {
                    methodKey +=  args[i].ParameterType.GUID.ToString();
                }
            }
            return methodKey;
        }
    }
}
