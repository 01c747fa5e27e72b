/*
 * Opens the archive window from a shop by building that shop's order business object. Each restore
 * from the inner view is turned into a Recall event whose sender is a one-element order array.
 */
using System;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 旧订单页（OrderManage）打开的归档订单窗口：按店铺打开，还原的订单以 Recall 交回（发送者为订单数组）
    /// </summary>
    public partial class OrderArchive
    {
        public OrderArchive(OnlineShop shop)
            : this(MSOrderBLL.CreateInstance(shop))
        {
            _view.Restored += order =>
            {
                if (Recall != null)
                {
                    Recall(new AliOrder[] { order }, EventArgs.Empty);
                }
            };
        }

        public event EventHandler Recall;
    }
}
