using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单的菜鸟交接（揽收）状态：由各包裹的 IsReceipt 算出。
    /// </summary>
    public partial class AliOrder
    {
        /// <summary>
        /// 订单的包裹都已加入交接单（GetIsReceipt 重新计算）
        /// </summary>
        public bool IsReceipt { get; private set; }

        /// <summary>
        /// 按包裹的交接状态重新计算 IsReceipt（有包裹且全部已交接）并通知界面；返回新值
        /// </summary>
        public bool GetIsReceipt()
        {
            var packets = this.OrderPacketInfoList;
            this.IsReceipt = packets != null && packets.Length > 0 && packets.All(p => p.IsReceipt);
            this.OnPropertyChangedPub("IsReceipt");
            return this.IsReceipt;
        }
    }
}
