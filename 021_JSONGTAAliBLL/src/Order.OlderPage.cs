using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 旧订单页（017 OrderManage）调用的订单业务
    /// </summary>
    public partial class Order
    {
        /// <summary>
        /// 加载 span 起的已发货和已完成订单：内存中这两种状态的订单换成重新读出的，之后可选的时间段只剩更长的
        /// </summary>
        public void LoadSendOffAndFinishOrder(DateTimeSpan span)
        {
            var loaded = LoadOrder(span.GetDatetime).Where(IsSendOffOrFinish).ToList();
            foreach (var order in Items.Where(IsSendOffOrFinish).ToList())
            {
                Items.RemoveForThread(order);
            }
            foreach (var order in loaded)
            {
                Items.InsertOrReplaceForThread(order, (a, b) => a.ID == b.ID);
            }
            SelectedMonthItem = span;
            MonthItems = new ObservableCollection<DateTimeSpan>(DateTimeSpan.OrderItems.Where(i => i.CompareTo(span) == 1));
        }

        private static bool IsSendOffOrFinish(AliOrder order)
        {
            return order.LocalState == AliOrderLocalState.SendOff || order.LocalState == AliOrderLocalState.Finish;
        }

        /// <summary>
        /// 包裹提交到物流商后的状态（是否已提交、物流商、物流账号、渠道）写入订单库；失败时包裹保持原样
        /// </summary>
        public bool UpdatePackageIsSubmit(OrderPacketInfo packet, bool isSubmit, int logisticsCompany, long accountSeqId, string logisticsWay)
        {
            var old = new { packet.IsSubmit, packet.LogisticsCompany, packet.LogisticsClientAccountId, packet.LogisticsChannel };
            packet.IsSubmit = isSubmit;
            packet.LogisticsCompany = (JSON.GTA.Logistics.LogisticsCompany)logisticsCompany;
            packet.LogisticsClientAccountId = accountSeqId;
            packet.LogisticsChannel = logisticsWay;
            if (_orderDAL.UpdatePackageInfos(CurrentShop, new[] { packet }, false))
            {
                return true;
            }
            packet.IsSubmit = old.IsSubmit;
            packet.LogisticsCompany = old.LogisticsCompany;
            packet.LogisticsClientAccountId = old.LogisticsClientAccountId;
            packet.LogisticsChannel = old.LogisticsChannel;
            return false;
        }
    }
}
