/*
 * Pairs a bulk order download job's status with the orders it returned.
 */
using System.Collections.Generic;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 订单批量下载任务的结果（任务完成时带下载到的订单）
    /// </summary>
    public class OrderDownloadJobResult
    {
        public JobTaskStatus TaskStatus { get; set; }

        public List<WishOrder> Orders { get; set; }
    }
}
