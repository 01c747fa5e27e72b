/*
 * Plain data holders for DHGate API results and for online shipping: order product attributes,
 * order contacts, countries, measurement units, shipping types, channels, and an online order with
 * its declared products. Only DHShippingType has behaviour, an ordinal comparison by ID. The
 * online order ties one package and one channel to its recipient fields and keeps its products in
 * an observable collection.
 */
using System;
using System.Collections.ObjectModel;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// 订单商品属性（dh.order.product.get 的 proAttrDTOLst）
    /// </summary>
    public class DHOrderProductAttr
    {
        public string Name { get; set; }
        public string NameCN { get; set; }
        public string Value { get; set; }
        public string ValueCN { get; set; }
    }

    /// <summary>
    /// 订单联系人（dh.order.get 2.0 的 orderContactinfoDTO）
    /// </summary>
    public class DHOrderContactinfo2
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string ContactName { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Postalcode { get; set; }
        public string State { get; set; }
        public string Tel { get; set; }
    }

    /// <summary>
    /// 国家（dh.base.countrys.get）
    /// </summary>
    public class DHCountry
    {
        public string Area { get; set; }
        public string CallingCode { get; set; }
        public string ChinaArea { get; set; }
        public string CountryCode { get; set; }
        public string CountryId { get; set; }
        public string Currency { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string SortValue { get; set; }
        public string Vaild { get; set; }
    }

    /// <summary>
    /// 计量单位（dh.base.measures.get）
    /// </summary>
    public class DHMeasure
    {
        public string CName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The unit ID is a long, while country and shipping type IDs are kept as strings.
        /// </summary>
        public long MeasureId { get; set; }
        public string Name { get; set; }
        public string Plural { get; set; }
        public string ShortName { get; set; }
        public string Valid { get; set; }
    }

    /// <summary>
    /// 运输方式（dh.shipping.typelist）
    /// </summary>
    public class DHShippingType : IComparable
    {
        /// <summary>
        /// 按运输方式ID比较（物流对应窗口用）
        /// </summary>
        public int CompareTo(object obj)
        {
            // An argument that is not a DHShippingType becomes null through the ?. operator, and
            // CompareOrdinal puts null before any string, so a set ID then compares greater; two
            // null IDs compare equal. Example: "10" against "9" is negative, because ordinal order
            // compares characters, not numbers.
            return string.CompareOrdinal(ShippingTypeId, (obj as DHShippingType)?.ShippingTypeId);
        }


        public string Description { get; set; }
        public string Name { get; set; }
        public string ShippingTypeId { get; set; }
    }

    /// <summary>
    /// 在线发货渠道（dh.online.channel.list）
    /// </summary>
    public class DHOrderChannel
    {
        public string ChannelId { get; set; }
        public string GateCode { get; set; }
        public string CollectType { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 在线发货订单（一个包裹）
    /// </summary>
    public class DHOnlineOrder
    {
        /// <summary>
        /// Holds a reference to the package this online order is for.
        /// </summary>
        public DHPackage DHPackage { get; set; }
        public string CustomerOrderNo { get; set; }
        public string TrackingNumber { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CountryCode { get; set; }
        public string ZipCode { get; set; }
        public string Tel { get; set; }
        public string Remark { get; set; }
        public int IsRefund { get; set; }
        public int CollectType { get; set; }
        /// <summary>
        /// Holds the whole channel object, not only its ChannelId.
        /// </summary>
        public DHOrderChannel Channel { get; set; }
        /// <summary>
        /// This is nullable, so besides true and false it can hold null.
        /// </summary>
        public bool? IsHasBattery { get; set; }
        public bool IsSubmitted { get; set; }
        /// <summary>
        /// An ObservableCollection raises CollectionChanged on add and remove, so bound lists see
        /// product additions and removals without the property being reassigned.
        /// </summary>
        public ObservableCollection<DHOnlineProduct> Product { get; set; }
    }

    /// <summary>
    /// 在线发货订单的申报商品
    /// </summary>
    public class DHOnlineProduct
    {
        public string ProductNo { get; set; }
        public string NameCN { get; set; }
        public string NameEN { get; set; }
        public string Hashcode { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// UnitPrice and Weight are doubles, so totals built from them carry floating-point
        /// rounding.
        /// </summary>
        public double UnitPrice { get; set; }
        public double Weight { get; set; }
    }
}
