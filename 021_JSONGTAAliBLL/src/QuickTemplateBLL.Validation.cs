/*
 * Checks a quick template's logistics service against the AliExpress logistics list and a filter's
 * buyer-chosen logistics. It returns a question to show the user, or an empty string when both
 * checks pass.
 */
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 快速模板与订单筛选条件的校对（017 OrderFilterManager 保存带快速模板的筛选时）：模板的物流服务须是速卖通的
    /// 物流方式，筛选条件限定了买家所选物流时须含模板的物流；不合时返回提示（空为无冲突）。
    /// </summary>
    public partial class QuickTemplateBLL
    {
        public string ValidationSmtLogisticsALL(string logisticsServiceName, OrderFilterConditions filter)
        {
            var ways = LogisticsBLL.EnsureInstance().AllLogisticses.ToList();
            // The match is on exact ServiceName, and the first one wins.
            var way = ways.FirstOrDefault(w => w.ServiceName == logisticsServiceName);
            if (way == null)
                return string.Format("快速模板的物流服务 {0} 不是速卖通的物流方式，是否仍然保存？", logisticsServiceName);
            // A null or empty LogisticsList counts as no limit. An entry matches when it equals
            // either the SeqId as text or the DisplayName.
            if (filter != null && filter.LogisticsList != null && filter.LogisticsList.Length > 0
                && !filter.LogisticsList.Contains(way.SeqId.ToString()) && !filter.LogisticsList.Contains(way.DisplayName))
                return string.Format("筛选条件的买家所选物流不含快速模板的物流 {0}，是否仍然保存？", way.DisplayName);
            return string.Empty;
        }
    }
}
