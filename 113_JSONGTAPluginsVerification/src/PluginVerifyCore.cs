/*
 * Runs permission and install checks for plugins. CheckPermission asks the module service whether
 * the current user holds the module named by a verify id and, unless onlyCheck is set, offers
 * trial or purchase dialogs, always on the WPF dispatcher thread. CheckPlugin runs the permission
 * check before the install check and composes parts once when both pass. CheckPluginPackage reads
 * PluginInstallManage's record: a missing entry requests a download, and an existing one is
 * checked for a newer package, which requests a download with Restart set. Init must therefore
 * have run first.
 */
using System;
using System.Windows.Threading;
using JSON.GTA.ControlLibrary;
using System.Windows;
using JSON.GTA.Utilities;
using NORSALIO.Service.Contract;
using JSON.GTA.Service;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 插件安装检查和权限检查核心类
    /// </summary>
    public class PluginVerifyCore
    {
        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="verfyId">验证Id</param>
        /// <param name="onlyCheck">是否仅仅检查，如检查就不显示试用或者购买界面</param>
        /// <returns>True：有权限(可以使用)，False:无权限(不可以使用)</returns>
        internal static bool CheckPermission(string verfyId, bool onlyCheck = false)
        {
            // Dialogs are created here, so calls from other threads re-enter through
            // Dispatcher.Invoke, which blocks until the bool comes back.
            if (Application.Current.Dispatcher.Thread.ManagedThreadId != System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                return Convert.ToBoolean(Application.Current.Dispatcher.Invoke(new Func<string,bool,bool>(CheckPermission), verfyId,onlyCheck));
            }
            else
            {
                try
                {
                    ModuleClient module = ModuleClient.EnsureInstance();
                    // The verify id must be a GUID string; a FormatException here is rethrown by
                    // the final catch.
                    Guid moduleId = new Guid(verfyId);
                    NorsalioUserModule norsalioUserModule = module.GetUserModule(moduleId);
                    // With no record for this user, onlyCheck reports false without any dialog. A
                    // triable module gets a buy, try or cancel dialog, and anything else falls
                    // through to the buy-only dialog below.
                    if (norsalioUserModule == null)
                    {
                        if (onlyCheck)
                        {
                            return false;
                        }
                        else if (module.CanTry(moduleId))
                        {
                            bool applyResult = false;
                            DialogWindow dw = new DialogWindow();
                            dw.Title = RSVerification.NoRight;
                            dw.Message = RSVerification.BuyOrTryFunc;
                            dw.Buttons = new string[3] { RSVerification.Buy, RSVerification.Try, RSVerification.Cancel };
                            dw.Owner = ApplicationExpand.GetActiveWindow(Application.Current);
                            dw.ShowDialog();
                            // Buttons are compared ignoring case. Try returns whether the trial
                            // was granted; Buy opens the module page but still returns false;
                            // Cancel or closing the dialog returns false.
                            if (string.Compare(dw.ResultButton, RSVerification.Try, true) == 0)
                            {
                                applyResult = module.ApplyForTry(moduleId);
                                return applyResult;
                            }
                            else if (string.Compare(dw.ResultButton, RSVerification.Buy, true) == 0)
                            {
                                NorsalioModule norsalioModule = module.GetModuleInfo(moduleId);
                                WebUtil.OpenUrl(norsalioModule.ModuleUrl);
                                return false;
                            }
                            else
                            {
                                return false;
                            }
                        }

                    }
                    else
                    {
                        // Any status other than Disable grants access; a disabled module falls
                        // through to the purchase prompt.
                        if (norsalioUserModule.MStatus != ModuleStatus.Disable)
                            return true;
                    }

                    // Reached for a disabled module, or for no record and no trial; the result is
                    // false whatever the user picks.
                    if (!onlyCheck)
                    {
                        DialogWindow dw = new DialogWindow();
                        dw.Title = RSVerification.NoRight;
                        dw.Message = RSVerification.BuyFunc;
                        dw.Buttons = new string[2] { RSVerification.Buy, RSVerification.Cancel };
                        dw.Owner = ApplicationExpand.GetActiveWindow(Application.Current);
                        dw.ShowDialog();
                        if (dw.ResultButton == RSVerification.Buy)
                        {
                            NorsalioModule norsalioModule = module.GetModuleInfo(moduleId);
                            WebUtil.OpenUrl(norsalioModule.ModuleUrl);
                        }
                    }

                    return false;
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    MessageBoxHelper.ShowMessage("无法连接服务器，请检查网络或重试！");
                    return false;
                }
                catch
                {
                    throw;
                }
            }

        }

        /// <summary>
        /// 检查插件是否下载检查权限
        /// </summary>
        /// <param name="pluginHelper">实现IPluginHelper的类</param>
        /// <param name="checkPermission">是否检查权限</param>
        /// <param name="checkInstall">是否检查是否下载</param>
        /// <param name="onlyCheck">是否仅仅检查，而不进行其他操作</param>
        /// <returns>True：通过 False：没有通过</returns>
        public static bool CheckPlugin(object pluginHelper,bool checkPermission, bool checkInstall, bool onlyCheck = false)
        {
            // The object's type must carry a PluginAttribute, and the object must implement
            // IPluginHelper once composing is reached. Example: checkPermission false and
            // checkInstall true runs only the package check.
            PluginAttribute pluginAttr = pluginHelper.GetType().GetCustomAttributes(typeof(PluginAttribute), false)[0] as PluginAttribute;
            if (!checkPermission || (checkPermission && CheckPermission(pluginAttr.VerifyId, onlyCheck)))
            {
                IPluginHelper helper = pluginHelper as IPluginHelper;
                if (!checkInstall || (checkInstall && CheckPluginPackage(pluginHelper,pluginAttr.ExtentId, onlyCheck)))
                {
                    //进行装配
                    if (helper.ShouldComposeParts)
                    {
                        helper.ShouldComposeParts = false;
                        helper.ComposeParts();
                    }
                    return true;
                }
                else
                    return false;
            }
            else
                return false;

        }

        /// <summary>
        /// 检查插件的下载状态
        /// </summary>
        internal static bool CheckPluginPackage(object pluginHelper, string extentId, bool onlyCheck = false)
        {
            // When the package is installed and onlyCheck is off, an update check follows; true is
            // returned even when that check requests a download.
            if (EnsureInstalled(pluginHelper, extentId, onlyCheck))
            {
                if (!onlyCheck)
                    EnsureLatest(pluginHelper, extentId);
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// 检查是否有更新的安装包，有则请求下载
        /// </summary>
        private static void EnsureLatest(object pluginHelper, string extentId)
        {
            ModuleClient module = ModuleClient.EnsureInstance();
            // EnsureInstalled has just found the record, so pluginInfo is not null here. The
            // service gets an empty string and the stored MD5, and a yes answer requests a
            // download with Restart true.
            Guid moduleId = new Guid(extentId);

            PluginInfo pluginInfo = PluginInstallManage.Instance.InstallPlugins[extentId];

            if (module.ShouldUpdate(moduleId, "", pluginInfo.MD5))
            {
                IPluginHelper helper = pluginHelper as IPluginHelper;
                helper.OnDownload(new PluginDownloadEventArgs(extentId, true));
            }
        }

        /// <summary>
        /// 检查是否已经被用户安装
        /// </summary>
        /// <param name="onlyCheck">是否仅仅检查，得及中后不下载。什么也不执行</param>
        /// <returns>True：安装 False:未安装</returns>
        private static bool EnsureInstalled(object pluginHelper, string extentId, bool onlyCheck = false)
        {
            // Parsing first means an extent id that is not a GUID throws before the record lookup.
            Guid moduleId = new Guid(extentId);

            PluginInfo pluginInfo = PluginInstallManage.Instance.InstallPlugins[extentId];
            if (pluginInfo == null)
            {
                // With onlyCheck set, a missing package reports false without requesting a
                // download.
                if (!onlyCheck)
                {
                    IPluginHelper helper = pluginHelper as IPluginHelper;
                    helper.OnDownload(new PluginDownloadEventArgs(extentId, false));
                }
                
                return false;
            }
            else
            {
                return true;
            }
        }


    }
}
