/*
 * Decides whether a plugin may run by asking a ModuleClient service for a License and caching it,
 * with refresh intervals that depend on the license type. Verify(object) reads the plugin's
 * PluginAttribute.VerifyId as the module GUID. The private Verify then either fetches the first
 * license or judges the cached one, refetching when its interval has passed. State lives in
 * instance fields, and each PluginVerifyAttribute creates its own provider. Because PluginSink
 * caches that attribute per method, the license is remembered across calls to that method.
 */
using System;
using JSON.GTA.Exceptions;
using JSON.GTA.Service;
using JSON.GTA.Service.Contract;

namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// 缺省的验证器
    /// </summary>
    public class DefaultVerifyProvider : IVerifyProvider
    {

        /// <summary>
        /// 验证许可证
        /// </summary>
        private License _lincense = null;
        /// <summary>
        /// Time of the last fetch attempt, successful or not; every refresh interval is measured
        /// from it.
        /// </summary>
        DateTime _lastVerifyTime = DateTime.MinValue;

        /// <summary>
        /// 认证
        /// </summary>
        /// <param name="verifyObj"></param>
        /// <returns></returns>
        public bool Verify(object verifyObj)
        {
            PluginAttribute attr = VerifyUtility.GetVeriyAttribute(verifyObj);
            // VerifyId must be a GUID string, and attr is null when the object's type has no
            // PluginAttribute.
            Guid moduleId = new Guid(attr.VerifyId);

            return Verify(moduleId);
        }

        private bool Verify(Guid moduleId)
        {
            DateTime now = DateTime.Now;
            // First call: fetch and accept Licensed, TrialDay or TrialCount without using up a
            // trial count.
            if (_lincense == null)
            {
                GetLincense(moduleId, now);
                return _lincense.Type == LicenseType.Licensed ||
                    _lincense.Type == LicenseType.TrialDay ||
                    _lincense.Type == LicenseType.TrialCount;
            }

            TimeSpan span = now - _lastVerifyTime;
            double totalMinute = span.TotalMinutes;
            switch (_lincense.Type)
            {
                case LicenseType.Unlicensed:
                    // An unlicensed result is rechecked at most once per five minutes, and only a
                    // Licensed result then passes.
                    if (totalMinute > 5)
                    {
                        GetLincense(moduleId, now);
                        if (_lincense.Type == LicenseType.Licensed)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                case LicenseType.TrialCount:
                    // Spends one trial use locally and passes at once; the background action asks
                    // the service to record the use and takes the count it returns, or turns the
                    // license into Exception if that call fails. With Value 3 this call passes,
                    // Value becomes 2, then whatever the service reports.
                    if (_lincense.Value > 0)
                    {
                        _lincense.Value -= 1;
                        Action action = new Action(() =>
                            {
                                try
                                {
                                    using (ModuleClient client = new ModuleClient())
                                    {
                                        _lincense.Value = client.AddTrialCount(moduleId);
                                    }
                                }
                                catch
                                {
                                    _lincense = new License(LicenseType.Exception, 0, _lincense.ModuleId, _lincense.Title);
                                }
                            });
                        action.BeginInvoke(null, null);
                        return true;
                    }

                    // No trial uses left: refetch, and only a license that is now Licensed passes.
                    GetLincense(moduleId, now);
                    if (_lincense.Type == LicenseType.Licensed)
                    {
                        return true;
                    }
                    return false;
                case LicenseType.Licensed:
                case LicenseType.TrialDay:
                    // Refetch after 30 minutes when Value is 1, otherwise after 180. For example,
                    // 45 minutes since the last fetch refetches for Value 1 but passes from cache
                    // for Value 2. After a refetch only Licensed passes, so a TrialDay license is
                    // denied on that call.
                    if ((_lincense.Value == 1 && totalMinute > 30) || totalMinute > 180)
                    {
                        GetLincense(moduleId, now);
                        return _lincense.Type == LicenseType.Licensed;
                    }
                    return true;
                default:
                    // Exception and any other type refetch on every call; a still-failing fetch
                    // denies, otherwise the new license is judged again by the cases above with
                    // the timer just reset.
                    GetLincense(moduleId, now);
                    if (_lincense.Type == LicenseType.Exception)
                    {
                        return false;
                    }
                    return Verify(moduleId);
            }
        }

        /// <summary>
        /// 获取许可证
        /// </summary>
        /// <param name="moduleId">模块编号</param>
        /// <param name="now">当前时间</param>
        private void GetLincense(Guid moduleId, DateTime now)
        {
            try
            {
                // Set before the call, so a failed fetch also restarts the refresh intervals.
                _lastVerifyTime = now;
                using (ModuleClient client = new ModuleClient())
                {
                    _lincense = client.Verify(moduleId, true);
                }
            }
            catch
            {
                // A failed fetch yields an Exception license with value 0 that keeps the previous
                // title when there was one.
                _lincense = new License(LicenseType.Exception, 0, moduleId, _lincense == null ? null : _lincense.Title);
            }
        }
    }
}
