/*
 * One shared instance, built on a logistics API, turns package queries and submissions into
 * LogisticsSubmitResult values. Refresh reads a package's online logistics order from the platform
 * and copies back its tracking number and channel. NewSubmit and NewRefresh contact no carrier and
 * return a failure that still carries the request's identifiers. Expected failures come back in
 * the result, but a null argument throws.
 */
using System;
using JSON.GTA.Ali.API;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Logistics;
using JSON.GTA;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.LogisticsNew.BLL
{
    /// <summary>
    /// 新一代物流：包裹提交给速卖通线上物流（或第三方物流商）后，取回运单号、渠道等信息。
    /// </summary>
    public partial class LogisticsBLL
    {
        /// <summary>
        /// Created once when the class is first used. CreateInstance hands out this same object, so
        /// the caches in the other parts of the class are shared by all callers.
        /// </summary>
        private static readonly LogisticsBLL _instance = new LogisticsBLL();

        private readonly ILogisticsApi _logisticsApi;

        /// <summary>
        /// The protected constructors let a subclass supply another ILogisticsApi; this one uses
        /// LogisticsQmApi.Current.
        /// </summary>
        protected LogisticsBLL()
            : this(LogisticsQmApi.Current)
        {
        }

        protected LogisticsBLL(ILogisticsApi logisticsApi)
        {
            _logisticsApi = logisticsApi;
        }

        public static LogisticsBLL CreateInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 刷新一个提交到速卖通线上物流的包裹：按线上物流订单号（LogisticsInnerNo）取平台的运单号与渠道。
        /// 失败时结果的 IsSuccess 为 false，ErrorMessage 为原因。
        /// </summary>
        public LogisticsSubmitResult Refresh(LogisticsQureyInfo query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            var result = new LogisticsSubmitResult
            {
                LogisticsServiceId = query.LogisticsServiceId,
                RefreshNo = query.RefreshNo,
                InsideNo = query.LogisticsInnerNo,
            };
            long onlineLogisticsId;
            // The inner number must parse as a positive long. For example, null, "abc" or "0"
            // returns at once with the submit-first message, and IsSuccess is never set.
            if (!long.TryParse(query.LogisticsInnerNo, out onlineLogisticsId) || onlineLogisticsId <= 0)
            {
                result.ErrorMessage = string.Format("包裹{0}没有线上物流订单号，请先提交线上物流", query.PackageId);
                return result;
            }
            try
            {
                LogisticsSubmitResult info = _logisticsApi.GetOnlineLogisticsInfo(query.Shop, onlineLogisticsId);
                // A null reply means the platform has no such order; this is reported in the
                // result rather than thrown.
                if (info == null)
                {
                    result.ErrorMessage = string.Format("平台没有包裹{0}的线上物流订单{1}", query.PackageId, onlineLogisticsId);
                    return result;
                }
                result.TradeOrderId = info.TradeOrderId;
                result.ChnanelCode = info.ChnanelCode;
                result.ChannelName = info.ChannelName;
                result.LogisticsCompanyCode = info.LogisticsCompanyCode;
                result.TrackingNo = info.TrackingNo;
                // Success depends only on a tracking number being present. An order found without
                // one still copies its channel fields but reports the number as not yet generated.
                result.IsSuccess = result.TrackingNo != null;
                if (!result.IsSuccess)
                    result.ErrorMessage = string.Format("包裹{0}的运单号尚未生成，请稍后再获取", query.PackageId);
            }
            catch (ApiException ex)
            {
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 把包裹提交给第三方物流商（物流 SDK 的物流公司）下物流单。本程序不带这些物流商的接口组件：
        /// 结果为失败，原因是该物流商的组件未找到。
        /// </summary>
        public LogisticsSubmitResult NewSubmit(LogisticsOrderInfo package, LogisticsCompanyEnum company, int accountId)
        {
            if (package == null)
                throw new ArgumentNullException("package");
            // The failure still carries the service id, account and company code, so the caller
            // can match it to its package.
            return new LogisticsSubmitResult(false, string.Format("未找到物流商“{0}”的接口组件", company.GetDescription()))
            {
                LogisticsServiceId = package.LogisticsServiceId,
                ForecastCompanysAccountId = accountId,
                LogisticsCompanyCode = company.ToString(),
            };
        }

        /// <summary>
        /// 刷新一个提交到第三方物流商（物流 SDK 的物流公司）的包裹。本程序不带这些物流商的接口组件：
        /// 结果为失败，原因是该物流商的组件未找到。
        /// </summary>
        public LogisticsSubmitResult NewRefresh(LogisticsQureyInfo query, LogisticsCompanyEnum company, int accountId)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            // Carries the query's identifiers as Refresh does, plus the account and company code,
            // so a failed refresh still maps to its package.
            return new LogisticsSubmitResult(false, string.Format("未找到物流商“{0}”的接口组件", company.GetDescription()))
            {
                LogisticsServiceId = query.LogisticsServiceId,
                RefreshNo = query.RefreshNo,
                InsideNo = query.LogisticsInnerNo,
                ForecastCompanysAccountId = accountId,
                LogisticsCompanyCode = company.ToString(),
            };
        }
    }
}
