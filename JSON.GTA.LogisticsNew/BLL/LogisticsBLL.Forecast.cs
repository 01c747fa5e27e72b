/*
 * Reads the forecast settings as JSON from the stored setting and derives the companies they name.
 * SubmitForecast answers every submission with a fixed failure.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsNew.Model;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.LogisticsNew.BLL
{
    public partial class LogisticsBLL
    {
        /// <summary>
        /// 预报设置：各线上发货渠道预报给哪家物流公司（设置“支持其他物流公司预报”，未设置时为空表）
        /// </summary>
        public List<ForecastCompanyConfig> ForecastCompanies
        {
            get
            {
                // A missing setting becomes an empty list, so the getters built on it need no null
                // checks. Each read calls the setting store again.
                return SettingBLL.CreateInstance().GetSettingToJsonData<List<ForecastCompanyConfig>>(SettingKeys.支持其他物流公司预报)
                    ?? new List<ForecastCompanyConfig>();
            }
        }

        /// <summary>
        /// 预报设置中出现的物流公司（及其显示名）
        /// </summary>
        public Dictionary<LogisticsCompanyEnum, string> ForecastCompanys
        {
            get
            {
                // Configs without a support list are skipped, and repeated company codes collapse
                // into one key. For example, configs listing A,B and B give keys A and B, each
                // mapped to its description.
                return ForecastCompanies.Where(c => c.ForecastSupportList != null).SelectMany(c => c.ForecastSupportList)
                    .Select(s => s.CompanyCode).Distinct().ToDictionary(c => c, c => c.GetDescription());
            }
        }

        /// <summary>
        /// 把包裹预报给物流公司（物流 SDK 的物流公司）：本程序不带这些物流商的接口组件，结果为失败与原因。
        /// </summary>
        public Dictionary<bool, string> SubmitForecast(LogisticsOrderInfo package, string channelCode, string companyCode, int accountId)
        {
            return new Dictionary<bool, string> { { false, string.Format("未找到物流商“{0}”的接口组件", companyCode) } };
        }
    }
}
