/*
 * Defines the merchant reply models read by MerchantAPI, plus the status enum and report model
 * used by the bulk download of ProductJobAPI. Enums are matched by member name.
 */
using System.Collections.Generic;

namespace MS.Wish.V3.Model.Enum.Merchant
{
    /// <summary>
    /// 仓库的配送方式
    /// </summary>
    public enum ShippingTypeEnum
    {
        SelfDelivery,
        FBW,
        FBS
    }
}

namespace MS.Wish.V3.Model.Enum.ProductJob
{
    /// <summary>
    /// 产品批量下载任务状态：Completed 已建立，Processed 文件可下载
    /// </summary>
    public enum ProductReportStatusEnum
    {
        /// <summary>
        /// Pending is the default, so a report reply with no status reads as Pending.
        /// </summary>
        Pending,
        Completed,
        Processed,
        Failed
    }
}

namespace MS.Wish.V3.Model.Response.Merchant
{
    public class GetWarehouseInfoRes
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Reads as SelfDelivery, the first member, when the field is absent.
        /// </summary>
        public MS.Wish.V3.Model.Enum.Merchant.ShippingTypeEnum ShippingType { get; set; }
    }

    public class GetShippingSettingsRes
    {
        public string CountryCode { get; set; }

        public bool Enabled { get; set; }
    }

    public class GetCurrencySettingsRes
    {
        public string LocalizedCurrency { get; set; }
    }
}

namespace MS.Wish.V3.Model.Response.ProductJob
{
    public class ProductReportResponse
    {
        public string Id { get; set; }

        public MS.Wish.V3.Model.Enum.ProductJob.ProductReportStatusEnum Status { get; set; }

        public long TotalCount { get; set; }

        public long ProcessedCount { get; set; }

        /// <summary>
        /// This is an array, whereas the order bulk job uses a List&lt;string&gt;.
        /// </summary>
        public string[] FileUrls { get; set; }
    }
}
