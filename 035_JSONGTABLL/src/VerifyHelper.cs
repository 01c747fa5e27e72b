using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// Checks module licences and shows renewal prompts or purchase dialogs.
    /// </summary>
    public class VerifyHelper
    {
        /// <summary>
        /// Wish 模块（132 ProductManageViewModel.GetVerify）
        /// </summary>
        public const Modules WishModuleId = Modules.Wish;

        /// <summary>
        /// Cached licences are kept for the process lifetime. Only licences found to exist with at
        /// least 15 days left are stored.
        /// </summary>
        private static readonly Dictionary<Modules, ModuleLicense> _record = new Dictionary<Modules, ModuleLicense>();

        private static readonly Dictionary<Modules, DateTime> _msgRemindRecord = new Dictionary<Modules, DateTime>();

        private static void MsgRemind(Modules module, string message)
        {
            lock (_msgRemindRecord)
            {
                DateTime date;
                // Shows a reminder per module at most once every 5 minutes. Example: reminded at
                // 10:00, silent until after 10:05.
                if (!_msgRemindRecord.TryGetValue(module, out date) || date.AddMinutes(5d) < DateTime.Now)
                {
                    _msgRemindRecord[module] = DateTime.Now;
                    UserInterfaceFactory.Message.ShowMessage(message);
                }
            }
        }

        /// <summary>
        /// 阿里授权验证
        /// </summary>
        /// <param name="module"></param>
        /// <param name="isCount"></param>
        /// <returns></returns>
        public static bool VerifyAli(Modules module, bool isCount, bool isRemind)
        {
            string uri = "https://marketplace.seller.aliexpress.com/detail.html?code=FW_GOODS-1000527472";
            ModuleLicense license;
            if (!TryGetRecord(module, out license))
            {
                // Licences that are not cached are queried on every call, which also counts usage
                // when isCount is true.
                license = VerifyModule(module, isCount);
                if (license != null
                    && license.LicenseResult == ModuleLicenseResult.Exist
                    && license.LicenseValue >= 15)
                {
                    lock (_record)
                    {
                        _record[module] = license;
                    }
                }
            }
            if (license != null)
            {
                switch (license.LicenseResult)
                {
                    case ModuleLicenseResult.Exist:
                        // Below 15 days the licence is never cached, so each call rechecks it and
                        // may remind the user.
                        if (isRemind && license.LicenseValue < 15)
                        {
                            MsgRemind(
                                license.Module,
                                string.Format("您购买的“{0}”将在 {1} 天后过期，如需继续使用该功能，请点击<a href='{2}'>购买</a>。",
                                    license.Module.GetDisplayName(), license.LicenseValue, uri));
                        }
                        return true;
                    case ModuleLicenseResult.Limited:
                        // For Limited, LicenseValue is a remaining count rather than days.
                        if (isRemind)
                        {
                            MsgRemind(
                                license.Module,
                                string.Format("您试用的“{0}”将在 {1} 次后过期，如需继续使用该功能，请点击<a href='{2}'>购买</a>。",
                                    license.Module.GetDisplayName(), license.LicenseValue, uri));
                        }
                        return true;
                    case ModuleLicenseResult.Trial:
                        if (isRemind)
                        {
                            MsgRemind(
                                license.Module,
                                string.Format("您试用的“{0}”将在 {1} 天后过期，如需继续使用该功能，请点击<a href='{2}'>购买</a>。",
                                    license.Module.GetDisplayName(), license.LicenseValue, uri));
                        }
                        return true;
                    case ModuleLicenseResult.TrialOver:
                    case ModuleLicenseResult.NotExist:
                        // A dialog is shown and the purchase page opened only if the user picks
                        // Buy. The result is false either way.
                        if (isRemind
                            && UserInterfaceFactory.Message.ShowDialogWindow(
                                LangForButton.Buy,
                                string.Format("您没有购买“{0}”或者购买过已过期，如需使用该功能，请点击购买？", license.Module.GetDisplayName()),
                                new[] { LangForButton.Buy, LangForButton.Cancel }, LangForButton.Buy,
                                LangForButton.Cancel) == LangForButton.Buy)
                        {
                            WebUtility.OpenUrl(uri);
                        }
                        return false;
                }
            }
            // Also reached for result values not handled by the switch.
            return false;
        }

        /// <summary>
        /// 验证卖家授权
        /// </summary>
        /// <param name="module">表示一个授权模块。</param>
        /// <param name="isCount">表示是否计数</param>
        /// <param name="isRemind">表示是否需要提示消息</param>
        /// <returns>如果有权限则返回“真”，否则返回“假”。</returns>
        public static bool Verify(Modules module, bool isCount, bool isRemind)
        {
            ModuleLicense license;
            if (!TryGetRecord(module, out license))
            {
                license = VerifyModule(module, isCount);
                // Caching follows the same 15-day rule as VerifyAli.
                if (license != null
                    && license.LicenseResult == ModuleLicenseResult.Exist
                    && license.LicenseValue >= 15)
                {
                    lock (_record)
                    {
                        _record[module] = license;
                    }
                }
            }
            if (license != null)
            {
                switch (license.LicenseResult)
                {
                    case ModuleLicenseResult.Exist:
                        if (isRemind && license.LicenseValue < 15)
                        {
                            MsgRemind(
                                license.Module,
                                string.Format("您购买的“{0}”将在 {1} 天后过期，如需继续使用该功能，请点击<a href='{2}'>购买</a>。",
                                    license.Module.GetDisplayName(), license.LicenseValue, WebUtility.GetBuyUri(ModuleLicense.GetModuleId(license.Module))));
                        }
                        return true;
                    case ModuleLicenseResult.Limited:
                        if (isRemind)
                        {
                            MsgRemind(
                                license.Module,
                                string.Format("您试用的“{0}”可免费认领{1}个产品，如需继续使用该功能，请点击<a href='{2}'>购买</a>。",
                                    license.Module.GetDisplayName(), license.LicenseValue, WebUtility.GetBuyUri(ModuleLicense.GetModuleId(license.Module))));
                        }
                        return true;
                    case ModuleLicenseResult.Trial:
                        if (isRemind)
                        {
                            MsgRemind(
                                license.Module,
                                string.Format("您试用的“{0}”将在 {1} 天后过期，如需继续使用该功能，请点击<a href='{2}'>购买</a>。",
                                    license.Module.GetDisplayName(), license.LicenseValue, WebUtility.GetBuyUri(ModuleLicense.GetModuleId(license.Module))));
                        }
                        return true;
                    case ModuleLicenseResult.TrialOver:
                    case ModuleLicenseResult.NotExist:
                        // The Base module never shows the purchase dialog, but it still returns
                        // false.
                        if (isRemind && license.Module != Modules.Base
                            && UserInterfaceFactory.Message.ShowDialogWindow(
                                LangForButton.Buy,
                                string.Format("您采购的“{0}”功能已过期，如需继续使用该功能，请点击 <a href='{1}'>购买</a>", license.Module.GetDisplayName(), WebUtility.GetBuyUri(ModuleLicense.GetModuleId(license.Module))),
                                new[] { LangForButton.Buy, LangForButton.Cancel }, LangForButton.Buy,
                                LangForButton.Cancel) == LangForButton.Buy)
                        {
                            WebUtility.OpenUrl(WebUtility.GetBuyUri(ModuleLicense.GetModuleId(license.Module)));
                        }
                        return false;
                }
            }
            return false;
        }

        private static bool TryGetRecord(Modules module, out ModuleLicense result)
        {
            lock (_record)
            {
                return _record.TryGetValue(module, out result);
            }
        }

        private static ModuleLicense VerifyModule(Modules module, bool isCount)
        {
            Exception exp = null;
            // Tries up to 3 times. If every attempt throws, the last exception is rethrown to the
            // caller.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    return ApiClient.GetMemberClient().VerifyModule(module, isCount);
                }
                catch (Exception ex)
                {
                    exp = ex;
                }
            }
            if (exp != null)
            {
                throw exp;
            }
            return null;
        }
    }
}
