/*
 * Exposes the companies whose overseas warehouse SKUs can be paired, read from the current
 * logistics configuration on every access.
 */
using System.Collections.Generic;
using JSON.GTA.Logistics;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.LogisticsNew.BLL
{
    public partial class LogisticsBLL
    {
        /// <summary>
        /// 可配对海外仓 SKU 的物流公司：物流配置中的新一代物流公司（066 LogisticsConfig.Newlogistics）
        /// </summary>
        public IEnumerable<LogisticsCompanyEnum> OverseasCompanys
        {
            get { return LogisticsConfig.Current.Newlogistics; }
        }
    }
}
