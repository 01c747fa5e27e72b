using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// One order (or one package of it) as the packing list and invoice templates print it
    /// (MSOrderBLL.GetInvoices, NewPrint, Print).
    /// </summary>
    public class PrintOrderInfo
    {
        public string Buyer { get; set; }
        public string ChannelName { get; set; }
        public string LogisticsComplany { get; set; }
        public string OrderId { get; set; }
        public int LocalID { get; set; }
        public string PackageId { get; set; }
        public string Receiver { get; set; }
        public string Remark { get; set; }
        public string SellerRemark { get; set; }
        public string ShopName { get; set; }
        public string TrackNumber { get; set; }
        public int TotalCount { get; set; }
        public string OrderType { get; set; }
        public List<PrintOrderProductInfo> ProductInfos { get; set; }
    }

    /// <summary>
    /// One product line of a printed order.
    /// </summary>
    public class PrintOrderProductInfo
    {
        public string BuyerRemark { get; set; }
        public double Price { get; set; }
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public string Sku { get; set; }
        public string Specification { get; set; }
        public string ImageUrl { get; set; }
        public string DeclareEnName { get; set; }
        public string DeclareCnName { get; set; }
        public string InventoryBrief { get; set; }
        public string InventoryPositions { get; set; }
        public string ProductId { get; set; }
        public string Unit { get; set; }
        public string ProductIdAndSpecification { get; set; }
    }

    /// <summary>
    /// One package to print a label for: the shop, the channel and numbers the label is fetched
    /// by, and the order printed with it.
    /// </summary>
    public class PrintManagerModel : JSON.GTA.LogisticsNew.BLL.IPrintModel
    {
        public int LogisticsServiceId { get; set; }
        public string RefreshNo { get; set; }
        public string PackageId { get; set; }
        public OnlineShop Shop { get; set; }
        public string LogisticsInnerNo { get; set; }
        public string PrintNo { get; set; }
        public PrintOrderInfo OrderInfo { get; set; }
        public MarkCollection Marks { get; set; }
        public int AccountId { get; set; }

        /// <summary>
        /// 打印时选中的面单配置（第三方物流商的面单）
        /// </summary>
        public List<JSON.GTA.LogisticsNew.Model.LogisticsConfig> PrintConfiguration { get; set; }
    }
}
