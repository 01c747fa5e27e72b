/*
 * Defines the order side of the v3 models: enums for order state, carrier order type and bulk job
 * state, the request bodies and query sent by OrdersAPI, and the OrderInfo tree read from replies.
 * Enums are written and read as their member names through WishApiBase.JsonSettings. Nullable
 * members are left out of requests when unset. Non-nullable members are always sent, and they keep
 * their default value when a reply omits them.
 */
using System;
using System.Collections.Generic;
using MS.Wish.V3.Model.Enum;
using MS.Wish.V3.Model.Response;

namespace MS.Wish.V3.Model.Enum
{
    /// <summary>
    /// 订单状态
    /// </summary>
    public enum OrderStatesEnum
    {
        /// <summary>
        /// Members are matched by name, so renaming one changes the string that is sent and makes
        /// replies that use the old name fail to read.
        /// </summary>
        PENDING,
        CONFIRMED,
        SHIPPED,
        FULFILLED,
        REFUNDED,
        AWAITING_RESTOCK,
        REQUIRE_REVIEW
    }

    /// <summary>
    /// 物流商适用的订单类型
    /// </summary>
    public enum ShippingOrderTypeEnum
    {
        REGULAR,
        FBW,
        FBS
    }

    /// <summary>
    /// 批量任务状态
    /// </summary>
    public enum JobStatusEnum
    {
        PENDING,
        RUNNING,
        SUCCESS,
        FAILED
    }
}

namespace MS.Wish.V3.Model.Request.Orders
{
    /// <summary>
    /// 创建订单批量下载任务
    /// </summary>
    public class BulkGetRequest
    {
        /// <summary>
        /// Leave this null to send no state filter. A set array is sent as a JSON array of names,
        /// such as ["SHIPPED","REFUNDED"].
        /// </summary>
        public OrderStatesEnum[] States { get; set; }

        /// <summary>
        /// Not nullable, so it is always in the body, as 0 when never set.
        /// </summary>
        public int Limit { get; set; }

        /// <summary>
        /// Each bound is omitted while null, so leaving all four unset puts no time field in the
        /// body.
        /// </summary>
        public DateTime? UpdatedatMin { get; set; }

        public DateTime? UpdatedatMax { get; set; }

        public DateTime? ReleasedatMin { get; set; }

        public DateTime? ReleasedatMax { get; set; }
    }

    public class ShippingCarriersReq
    {
        /// <summary>
        /// The default is REGULAR, the first member, so a new request queries ?OrderType=REGULAR
        /// unless this is set.
        /// </summary>
        public ShippingOrderTypeEnum OrderType { get; set; }
    }

    /// <summary>
    /// 发货或修改物流信息
    /// </summary>
    public class ShipOrUpdateTrackingReq
    {
        /// <summary>
        /// Unset fields are dropped from the PUT body instead of being sent as null.
        /// </summary>
        public string OriginCountry { get; set; }

        public string ShipNote { get; set; }

        public string ShippingProvider { get; set; }

        public string TrackingNumber { get; set; }
    }
}

namespace MS.Wish.V3.Model.Response.Orders
{
    /// <summary>
    /// 订单批量下载任务：完成后 FileUrls 为每行一个订单（JSON）的文件
    /// </summary>
    public class BulkGetResponse
    {
        /// <summary>
        /// Pass this Id to OrdersAPI.BulkGetStatus to poll the job.
        /// </summary>
        public string Id { get; set; }

        public JobStatusEnum Status { get; set; }

        public List<string> FileUrls { get; set; }
    }

    public class ShippingCarriersRes
    {
        public string Name { get; set; }
    }
}

namespace MS.Wish.V3.Model.Response.Orders.Infos
{
    public class OrderInfo
    {
        public string Id { get; set; }

        public string TransactionId { get; set; }

        public OrderStatesEnum State { get; set; }

        /// <summary>
        /// Not nullable: if a reply lacks the field it stays DateTime.MinValue, unlike the nullable
        /// times in FulfillmentRequirements.
        /// </summary>
        public DateTime Releasedat { get; set; }

        public DateTime Updatedat { get; set; }

        public OrderPayment OrderPayment { get; set; }

        public ProductInformation ProductInformation { get; set; }

        /// <summary>
        /// Lists and nested objects are null, not empty, when the reply omits them.
        /// </summary>
        public List<TrackingInformation> TrackingInformation { get; set; }

        public List<FulfillmentRecord> FulfillmentRecords { get; set; }

        public List<Refund> Refunds { get; set; }

        public List<string> FulfillmentOrderTypes { get; set; }

        public FulfillmentRequirements FulfillmentRequirements { get; set; }

        public FullAddress FullAddress { get; set; }
    }

    public class OrderPayment
    {
        public GeneralPaymentDetails GeneralPaymentDetails { get; set; }
    }

    public class GeneralPaymentDetails
    {
        public CurrencyPrice ProductMerchantPayment { get; set; }

        public CurrencyPrice ProductPrice { get; set; }

        public int ProductQuantity { get; set; }

        public CurrencyPrice PaymentTotal { get; set; }

        public CurrencyPrice ProductShippingPrice { get; set; }

        public CurrencyPrice ShippingMerchantPayment { get; set; }
    }

    public class ProductInformation
    {
        public string Id { get; set; }

        public string VariationId { get; set; }

        public string Sku { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public string Size { get; set; }

        public string VariationImageUrl { get; set; }
    }

    public class TrackingInformation
    {
        public ShippingProvider ShippingProvider { get; set; }

        public string TrackingNumber { get; set; }

        public string ShipNote { get; set; }
    }

    public class ShippingProvider
    {
        public string Name { get; set; }
    }

    public class FulfillmentRecord
    {
        public string EventType { get; set; }

        public DateTime EventTime { get; set; }
    }

    public class Refund
    {
        public string RefundReason { get; set; }

        public string RefundReasonNote { get; set; }

        public DateTime RefundTime { get; set; }
    }

    public class FulfillmentRequirements
    {
        public DateTime? ExpectedShipTime { get; set; }

        public DateTime? ExpectedDeliveryTime { get; set; }
    }

    public class FullAddress
    {
        public ShippingDetail ShippingDetail { get; set; }
    }

    /// <summary>
    /// Shares its name with the product ShippingDetail but is a separate type in another namespace.
    /// This one holds the address and phone of FullAddress.
    /// </summary>
    public class ShippingDetail
    {
        public string Name { get; set; }

        public string StreetAddress1 { get; set; }

        public string StreetAddress2 { get; set; }

        public string StreetAddress3 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zipcode { get; set; }

        public string CountryCode { get; set; }

        public PhoneNumber PhoneNumber { get; set; }
    }

    public class PhoneNumber
    {
        public string CountryCode { get; set; }

        public string Number { get; set; }
    }
}
