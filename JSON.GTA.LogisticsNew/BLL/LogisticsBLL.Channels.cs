/*
 * Holds the logistics channel list from the program's server. LogisticsDatas loads it only when
 * nothing is cached, and RefreshLogisticsDatas reloads it.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.LogisticsNew.BLL
{
    public partial class LogisticsBLL
    {
        private List<LogisticsManager> _logisticsDatas;

        /// <summary>
        /// 会员设置的物流渠道（程序服务器，第一次读取时取来；RefreshLogisticsDatas 重新取）
        /// </summary>
        public List<LogisticsManager> LogisticsDatas
        {
            get
            {
                if (_logisticsDatas == null)
                {
                    RefreshLogisticsDatas();
                }
                return _logisticsDatas;
            }
        }

        public void RefreshLogisticsDatas()
        {
            // A null reply becomes an empty list. LogisticsDatas therefore never returns null, and
            // after an empty reply it does not query the server again.
            _logisticsDatas = ApiClient.GetLogisticsClient().GetList() ?? new List<LogisticsManager>();
        }
    }
}
