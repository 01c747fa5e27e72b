/*
 * Defines the data-contract types exchanged with the shipping API: orders in summary, list-row and
 * full form, order products, freight queries and channel quotes, payment records, print requests
 * and error messages. Most properties have private setters and are filled only by constructors,
 * and several constructors reject blank required strings with ArgumentNullException. OrderDetails
 * extends OrderBasic, normalises its street and SKU text on construction, and offers Vieify, which
 * gathers every rule violation and measures lengths with ContractHelper.ByteCount. After
 * construction, objects change only through SetCountry, SetTrackingNumber and the few public
 * setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract {
    /// <summary>
    /// 物流折扣信息
    /// </summary>
    public class FreightDiscount {
        /// <summary>
        /// File, Package and WaterproofBag are bytes, so each discount holds 0 to 255, while Other
        /// is a double. The parameter packate is the one stored in Package.
        /// </summary>
        public FreightDiscount(string channel, byte file, byte packate, byte waterproofBag, double other) {
            this.Channel = channel;
            this.File = file;
            this.Package = packate;
            this.WaterproofBag = waterproofBag;
            this.Other = other;
        }

        /// <summary>
        /// 物流渠道Key。
        /// </summary>
        public string Channel { get; private set; }
        /// <summary>
        /// 文件折扣。
        /// </summary>
        public byte File { get; private set; }
        /// <summary>
        /// 包裹折扣。
        /// </summary>
        public byte Package { get; private set; }
        /// <summary>
        /// 防水袋折扣。
        /// </summary>
        public byte WaterproofBag { get; private set; }
        /// <summary>
        /// 其他折扣。
        /// </summary>
        public double Other { get; private set; }
    }

    /// <summary>
    /// 返回结果：异常信息
    /// </summary>
    [DataContract]
    public class ErrorMsg {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="type">异常类型。</param>
        /// <param name="message">异常消息。</param>
        public ErrorMsg(ErrorType type, string message) {
            // ContractHelper wraps this in FaultException<ErrorMsg>, both for error responses from
            // the server and for JSON that fails to deserialize. Type and message are stored
            // without any check.
            this.Type = type;
            this.Message = message;
        }

        /// <summary>
        /// 异常类型。
        /// </summary>
        [DataMember]
        public ErrorType Type { get; private set; }
        /// <summary>
        /// 异常消息。
        /// </summary>
        [DataMember]
        public string Message { get; private set; }
    }

    /// <summary>
    /// 国家信息
    /// </summary>
    public class CountryInfo {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="code">国家代码。</param>
        /// <param name="nameEN">英文名。</param>
        /// <param name="nameCN">中文名。</param>
        public CountryInfo(string code, string nameEN, string nameCN) {
            // Values are stored as given. OrderBasic.SetCountry copies all three into an order
            // together.
            this.Code = code;
            this.NameEn = nameEN;
            this.NameCn = nameCN;
        }

        /// <summary>
        /// 国家代码
        /// </summary>
        public string Code { get; private set; }
        /// <summary>
        /// 英文名。
        /// </summary>
        public string NameEn { get; private set; }
        /// <summary>
        /// 中文名。
        /// </summary>
        public string NameCn { get; private set; }
    }

    /// <summary>
    /// 返回结果：具有标准列表功能的返回信息包含列表的详细信息
    /// </summary>
    /// <typeparam name="T">每个列表项的类型</typeparam>
    [DataContract(Name = "ListDetails")]
    public class ListDetails<T> {
        /// <summary>
        /// 当前页码
        /// </summary>
        [DataMember(Name = "PageIndex")]
        public int PageIndex { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        [DataMember(Name = "TotalCount")]
        public int TotalCount { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        [DataMember(Name = "PageCount")]
        public int PageCount { get; set; }
        /// <summary>
        /// 数据列表
        /// </summary>
        [DataMember(Name = "Datas")]
        public T[] Datas { get; set; }
    }

    /// <summary>
    /// 订单表
    /// </summary>
    [DataContract(Name = "OI")]
    public class OrderItem {
        /// <summary>
        /// Short form for list rows that lack an id and tracking data. It passes Id 0 and a null
        /// TrackDate and TrackInfo to the full constructor.
        /// </summary>
        public OrderItem(string number, DateTime orderDate, OrderStatus orderStatus, string trackingNumber, string channel, string countryCn, string receiver, decimal actualWeight, decimal freight, decimal declareValue, decimal declareWeight, string tradeNameEn, string tradeNameCn)
            : this(0, number, orderDate, orderStatus, trackingNumber, channel, countryCn, receiver, actualWeight, freight, declareValue, declareWeight, tradeNameEn, tradeNameCn, null, null) {

        }
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="id">订单Id</param>
        /// <param name="number">客户订单号</param>
        /// <param name="orderDate">订单日期。</param>
        /// <param name="orderStatus">订单状态。</param>
        /// <param name="trackingNumber">运转号。</param>
        /// <param name="channel">渠道名称。</param>
        /// <param name="countryCn">国家名。</param>
        /// <param name="receiver">收货人。</param>
        /// <param name="actualWeight">重量。</param>
        /// <param name="freight">运费。</param>
        /// <param name="declareValue">申报价格。</param>
        /// <param name="declareWeight">申报重量。</param>
        /// <param name="tradeNameEn">英文品名。</param>
        /// <param name="tradeNameCn">中文品名。</param>
        /// <param name="trackDate">跟踪日期。</param>
        /// <param name="trackInfo">跟踪详细信息。</param>
        public OrderItem(int id, string number, DateTime orderDate, OrderStatus orderStatus, string trackingNumber, string channel, string countryCn, string receiver, decimal actualWeight, decimal freight, decimal declareValue, decimal declareWeight, string tradeNameEn, string tradeNameCn, string trackDate, string trackInfo) {
            // The JSON keys for this type are the short DataMember names such as I, N, D, S and
            // TN, not the property names. Renaming a property keeps the JSON unchanged, but
            // changing a Name value changes the key every reader must use.
            this.Id = id;
            this.Number = number;
            this.OrderDate = orderDate;
            this.OrderStatus = orderStatus;
            this.TrackingNumber = trackingNumber;
            this.Channel = channel;
            this.CountryCn = countryCn;
            this.Receiver = receiver;
            this.ActualWeight = actualWeight;
            this.Freight = freight;
            this.DeclareValue = declareValue;
            this.DeclareWeight = declareWeight;
            this.TradeNameEn = tradeNameEn;
            this.TradeNameCn = tradeNameCn;
            this.TrackDate = trackDate;
            this.TrackInfo = trackInfo;
        }

        /// <summary>
        /// 订单Id
        /// </summary>
        [DataMember(Name = "I")]
        public int Id { get; private set; }
        /// <summary>
        /// 客户订单号。
        /// </summary>
        [DataMember(Name = "N")]
        public string Number { get; private set; }
        /// <summary>
        /// 订单日期。
        /// </summary>
        [DataMember(Name = "D")]
        public DateTime OrderDate { get; private set; }
        /// <summary>
        /// 订单状态。
        /// </summary>
        [DataMember(Name = "S")]
        public OrderStatus OrderStatus { get; private set; }
        /// <summary>
        /// 运转号。
        /// </summary>
        [DataMember(Name = "TN")]
        public string TrackingNumber { get; private set; }
        /// <summary>
        /// 渠道名称。
        /// </summary>
        [DataMember(Name = "C")]
        public string Channel { get; private set; }
        /// <summary>
        /// 国家名。
        /// </summary>
        [DataMember(Name = "CC")]
        public string CountryCn { get; private set; }
        /// <summary>
        /// 收货人。
        /// </summary>
        [DataMember(Name = "R")]
        public string Receiver { get; private set; }
        /// <summary>
        /// 重量。
        /// </summary>
        [DataMember(Name = "AW")]
        public decimal ActualWeight { get; private set; }
        /// <summary>
        /// 运费。
        /// </summary>
        [DataMember(Name = "F")]
        public decimal Freight { get; private set; }
        /// <summary>
        /// 申报价格。
        /// </summary>
        [DataMember(Name = "DV")]
        public decimal DeclareValue { get; private set; }
        /// <summary>
        /// 申报重量。
        /// </summary>
        [DataMember(Name = "DW")]
        public decimal DeclareWeight { get; private set; }
        /// <summary>
        /// 英文品名。
        /// </summary>
        [DataMember(Name = "TNE")]
        public string TradeNameEn { get; private set; }
        /// <summary>
        /// 中文品名。
        /// </summary>
        [DataMember(Name = "TNC")]
        public string TradeNameCn { get; private set; }
        /// <summary>
        /// 跟踪日期。
        /// </summary>
        [DataMember(Name = "TD")]
        public string TrackDate { get; private set; }
        /// <summary>
        /// 跟踪详细信息。
        /// </summary>
        [DataMember(Name = "TI")]
        public string TrackInfo { get; private set; }
    }

    /// <summary>
    /// 订单产品信息
    /// </summary>
    [DataContract]
    public class OrderProduct {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="productId">产品Id。</param>
        /// <param name="orderId">订单Id。</param>
        /// <param name="subject">主题。</param>
        /// <param name="imageUri">图片地址。</param>
        /// <param name="tradeNameEn">英文品名。</param>
        /// <param name="tradeNameCn">中文品名。</param>
        /// <param name="skuCode">SKU编码。</param>
        /// <param name="skuProperties">属性。</param>
        /// <param name="quantity">数量。</param>
        /// <param name="unit">单位。</param>
        /// <param name="unitPrice">单价。</param>
        /// <param name="remark">备注。</param>
        public OrderProduct(string productId, string orderId, string subject, string imageUri, string tradeNameEn, string tradeNameCn, string skuCode, string skuProperties, int quantity, string unit, double unitPrice, string remark) {
            // Nothing here is range-checked, so quantity and unitPrice may be zero or negative.
            // Only ImageUri has a public setter, so it is the one field that can be filled in
            // after construction.
            this.ProductId = productId;
            this.OrderId = orderId;
            this.Subject = subject;
            this.ImageUri = imageUri;
            this.TradeNameEn = tradeNameEn;
            this.TradeNameCn = tradeNameCn;
            this.SkuCode = skuCode;
            this.SkuProperties = skuProperties;
            this.Quantity = quantity;
            this.Unit = unit;
            this.UnitPrice = unitPrice;
            this.Remark = remark;
        }

        /// <summary>
        /// 产品Id
        /// </summary>
        [DataMember]
        public string ProductId { get; private set; }
        /// <summary>
        /// 订单Id
        /// </summary>
        [DataMember]
        public string OrderId { get; private set; }
        /// <summary>
        /// 订单主题
        /// </summary>
        [DataMember]
        public string Subject { get; private set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        [DataMember]
        public string ImageUri { get; set; }
        /// <summary>
        /// 中文品名
        /// </summary>
        [DataMember]
        public string TradeNameCn { get; private set; }
        /// <summary>
        /// 英文品名
        /// </summary>
        [DataMember]
        public string TradeNameEn { get; private set; }
        /// <summary>
        /// SKU编码
        /// </summary>
        [DataMember]
        public string SkuCode { get; private set; }
        /// <summary>
        /// 属性
        /// </summary>
        [DataMember]
        public string SkuProperties { get; private set; }
        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public int Quantity { get; private set; }
        /// <summary>
        /// 单位
        /// </summary>
        [DataMember]
        public string Unit { get; private set; }
        /// <summary>
        /// 单价
        /// </summary>
        [DataMember]
        public double UnitPrice { get; private set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; private set; }
    }

    /// <summary>
    /// 试算物流的条件信息
    /// </summary>
    [DataContract]
    public class QueryFreightCondition {
        /// <summary>
        /// 收货地国家。
        /// </summary>
        [DataMember]
        public string Country { get; private set; }
        /// <summary>
        /// 重量。
        /// </summary>
        [DataMember]
        public int Weight { get; private set; }
        /// <summary>
        /// 运送类型
        /// </summary>
        [DataMember]
        public ChannelKinds ChannelKind { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="country">收货地国家。</param>
        /// <param name="weight">重量。</param>
        /// <param name="channelKind">运送类型</param>
        public QueryFreightCondition(string country, int weight, ChannelKinds channelKind) {
            // Country must be non-blank and weight above zero. Either failure throws
            // ArgumentNullException naming the parameter; for example, weight 0 throws for
            // "weight". ChannelKind is not checked.
            if (string.IsNullOrWhiteSpace(country)) {
                throw new ArgumentNullException("country");
            }
            if (weight <= 0) {
                throw new ArgumentNullException("weight");
            }

            // Values are assigned only after both checks pass, so a built instance always has a
            // country and a positive weight.
            this.Country = country;
            this.Weight = weight;
            this.ChannelKind = channelKind;
        }

    }

    /// <summary>
    /// 渠道基础信息。
    /// </summary>
    [DataContract]
    public class ChannelBasic {
        /// <summary>
        /// 物流渠道名
        /// </summary>
        [DataMember]
        public string Key { get; private set; }
        /// <summary>
        /// 物流渠道显示名
        /// </summary>
        [DataMember]
        public string Name { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="key">物流渠道名</param>
        /// <param name="name">物流渠道显示名</param>
        public ChannelBasic(string key, string name) {
            // Both key and name must be non-blank. DataContractJsonSerializer does not run
            // constructors, so this holds only for objects built in code, not for ones read back
            // from JSON.
            if (string.IsNullOrWhiteSpace(key)) {
                throw new ArgumentNullException("key");
            }
            if (string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentNullException("name");
            }

            this.Key = key;
            this.Name = name;
        }
    }

    /// <summary>
    /// 渠道详细信息
    /// </summary>
    [DataContract]
    public class ChannelDetails : ChannelBasic {
        /// <summary>
        /// 国家中文名
        /// </summary>
        [DataMember]
        public string CountryCn { get; private set; }
        /// <summary>
        /// 是否支持退款
        /// </summary>
        [DataMember]
        public bool IsSupportRefund { get; private set; }
        /// <summary>
        /// 电池信息
        /// </summary>
        [DataMember]
        public BatteryStatus BatteryStatus { get; private set; }
        /// <summary>
        /// 最小派送时间
        /// </summary>
        [DataMember]
        public byte MinAgingDays { get; private set; }
        /// <summary>
        /// 最大派送时间
        /// </summary>
        [DataMember]
        public byte MaxAgingDays { get; private set; }
        /// <summary>
        /// 渠道运费
        /// </summary>
        [DataMember]
        public double Freight { get; private set; }
        /// <summary>
        /// 实际运费
        /// </summary>
        [DataMember]
        public double ActualFreight { get; private set; }

        /// <summary>
        /// 运费明细
        /// </summary>
        [DataMember]
        public string FreightDetails { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="channel">物流渠道名</param>
        /// <param name="countryCn">国家中文名</param>
        /// <param name="isSupportRefund">是否支持退款</param>
        /// <param name="batteryStatus">搭载电池、带电</param>
        /// <param name="minAgingDays">最小派送时间</param>
        /// <param name="maxAgingDays">最大派送时间</param>
        /// <param name="freight">渠道运费</param>
        /// <param name="actualFreight">实际运费</param>
        /// <param name="freightDetails">运费详情</param>
        public ChannelDetails(string channel, string countryCn, bool isSupportRefund, BatteryStatus batteryStatus, byte minAgingDays, byte maxAgingDays, double freight, double actualFreight, string freightDetails)
            : this(channel, minAgingDays, maxAgingDays, freight, actualFreight) {
            // Runs the five-argument constructor first, which passes channel to the base as both
            // Key and Name. The display name therefore equals the key for every instance built
            // here, and a blank channel throws before the remaining fields are set.
            this.CountryCn = countryCn;
            this.IsSupportRefund = isSupportRefund;
            this.BatteryStatus = batteryStatus;
            this.FreightDetails = freightDetails;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="channel">物流渠道名</param>
        /// <param name="minAgingDays">最小派送时间</param>
        /// <param name="maxAgingDays">最大派送时间</param>
        /// <param name="freight">渠道运费</param>
        /// <param name="actualFreight">实际运费</param>
        public ChannelDetails(string channel, byte minAgingDays, byte maxAgingDays, double freight, double actualFreight)
            : base(channel, channel) {
            // The aging days are bytes, so they range 0 to 255, and min and max are not compared.
            this.MinAgingDays = minAgingDays;
            this.MaxAgingDays = maxAgingDays;
            // Both fees are rounded to two decimals with Math.Round's default midpoint-to-even
            // rule; for example, 12.3456 becomes 12.35. Code that compares fees sees the rounded
            // values.
            this.Freight = Math.Round(freight, 2);
            this.ActualFreight = Math.Round(actualFreight, 2);
        }
    }

    /// <summary>
    /// 订单基础信息
    /// </summary>
    [DataContract]
    public class OrderBasic {
        /// <summary>
        /// 内单号
        /// </summary>
        [DataMember]
        public string Number { get; private set; }
        /// <summary>
        /// 物流渠道
        /// </summary>
        [DataMember]
        public string Channel { get; private set; }
        /// <summary>
        /// 国家简称
        /// </summary>
        [DataMember]
        public string Country { get; private set; }
        /// <summary>
        /// 国家中文名
        /// </summary>
        [DataMember]
        public string CountryCn { get; private set; }
        /// <summary>
        /// 国家英文名
        /// </summary>
        [DataMember]
        public string CountryEn { get; private set; }
        /// <summary>
        /// 电池信息
        /// </summary>
        [DataMember]
        public BatteryStatus BatteryStatus { get; private set; }
        /// <summary>
        /// 是否支持退款
        /// </summary>
        [DataMember]
        public bool IsSupportRefund { get; private set; }
        /// <summary>
        /// 报关重量，大于零
        /// </summary>
        [DataMember]
        public double DeclareWeight { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="number">内单号</param>
        /// <param name="channel">物流渠道</param>
        /// <param name="country">国家简称</param>
        /// <param name="countryEn">国家英文名</param>
        /// <param name="countryCn">国家中文名</param>
        /// <param name="batteryStatus">搭载电池、带电</param>
        /// <param name="isSupportRefund">是否支持退款</param>
        /// <param name="declareWeight">报关重量，大于零</param>
        public OrderBasic(string number, string channel, string country, string countryEn, string countryCn, BatteryStatus batteryStatus, bool isSupportRefund, double declareWeight) {
            // Number, channel and country must be non-blank. countryEn and countryCn may be null,
            // and declareWeight is not checked here; OrderDetails.Vieify is where it must be above
            // zero.
            if (string.IsNullOrWhiteSpace(number)) {
                throw new ArgumentNullException("number", "内单号不能为空");
            }
            if (string.IsNullOrWhiteSpace(channel)) {
                throw new ArgumentNullException("channel", "物流渠道不能为空");
            }
            if (string.IsNullOrWhiteSpace(country)) {
                throw new ArgumentNullException("country", "国家简称不能为空");
            }

            // Fields are set only after all three checks pass.
            this.Number = number;
            this.Channel = channel;
            this.Country = country;
            this.CountryEn = countryEn;
            this.CountryCn = countryCn;
            this.IsSupportRefund = isSupportRefund;
            this.BatteryStatus = batteryStatus;
            this.DeclareWeight = declareWeight;
        }

        /// <summary>
        /// 设置国家相关信息
        /// </summary>
        /// <param name="country">国家信息</param>
        public void SetCountry(CountryInfo country) {
            // Replaces the code and both names together from one CountryInfo, with no check on the
            // values, so a blank code can overwrite a valid one. A null country throws
            // NullReferenceException.
            this.Country = country.Code;
            this.CountryCn = country.NameCn;
            this.CountryEn = country.NameEn;
        }
    }

    /// <summary>
    /// 订单详细信息
    /// </summary>
    [DataContract]
    public class OrderDetails : OrderBasic {
        /// <summary>
        /// 用户Id
        /// </summary>
        [DataMember]
        public int UserId { get; private set; }
        /// <summary>
        /// 收件人
        /// </summary>
        [DataMember]
        public string Name { get; private set; }
        /// <summary>
        /// 收件人街道
        /// </summary>
        [DataMember]
        public string Street { get; private set; }
        /// <summary>
        /// 收件人城市
        /// </summary>
        [DataMember]
        public string City { get; private set; }
        /// <summary>
        /// 收件人省、州
        /// </summary>
        [DataMember]
        public string Province { get; private set; }
        /// <summary>
        /// 收件人邮编
        /// </summary>
        [DataMember]
        public string Postcode { get; private set; }
        /// <summary>
        /// 收件人电话
        /// </summary>
        [DataMember]
        public string Phone { get; private set; }
        /// <summary>
        /// 收件人电子邮箱
        /// </summary>
        [DataMember]
        public string Email { get; private set; }
        /// <summary>
        /// 英文品名
        /// </summary>
        [DataMember]
        public string TradeNameEn { get; private set; }
        /// <summary>
        /// 中文品名
        /// </summary>
        [DataMember]
        public string TradeNameCn { get; private set; }
        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public int Quantity { get; private set; }
        /// <summary>
        /// 报关价格，大于零
        /// </summary>
        [DataMember]
        public double DeclareAmount { get; private set; }
        /// <summary>
        /// 试算运费
        /// </summary>
        [DataMember]
        public double TrialFreight { get; private set; }
        /// <summary>
        /// 配货信息
        /// </summary>
        [DataMember]
        public string SkuCodes { get; private set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark { get; private set; }
        /// <summary>
        /// 运转号
        /// </summary>
        [DataMember]
        public string TrackingNumber { get; private set; }
        /// <summary>
        /// 邮局收递单序号
        /// </summary>
        [DataMember]
        public string PostAccountId { get; private set; }
        /// <summary>
        /// 邮局收递单名称
        /// </summary>
        [DataMember]
        public string PostAccountName { get; private set; }
        /// <summary>
        /// 邮局收递单地址
        /// </summary>
        [DataMember]
        public string PostAccountAddress { get; private set; }
        /// <summary>
        /// 邮局退件网点
        /// </summary>
        [DataMember]
        public string PostReturnPostOffice { get; private set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [DataMember]
        public DateTime UpdateTime { get; private set; }
        /// <summary>
        /// 寄件人
        /// </summary>
        [DataMember]
        public string SenderName { get; private set; }
        /// <summary>
        /// 寄件人地址
        /// </summary>
        [DataMember]
        public string SenderStreet { get; private set; }
        /// <summary>
        /// 寄件人城市
        /// </summary>
        [DataMember]
        public string SenderCity { get; private set; }
        /// <summary>
        /// 寄件人省、州
        /// </summary>
        [DataMember]
        public string SenderProvince { get; private set; }
        /// <summary>
        /// 寄件人国家
        /// </summary>
        [DataMember]
        public string SenderCountry { get; private set; }
        /// <summary>
        /// 寄件人邮编
        /// </summary>
        [DataMember]
        public string SenderPostcode { get; private set; }
        /// <summary>
        /// 寄件人电话
        /// </summary>
        [DataMember]
        public string SenderPhone { get; private set; }
        /// <summary>
        /// 店铺名称
        /// </summary>
        [DataMember]
        public string ShopName { get; private set; }
        /// <summary>
        /// 商品列表
        /// </summary>
        [DataMember]
        public OrderProduct[] ProductList { get; private set; }

        /// <summary>
        /// Calls the shorter constructor first, then sets the fields it leaves at their defaults:
        /// UserId, TrackingNumber and the four post-office fields. Using the shorter constructor
        /// alone leaves UserId at 0 and those strings null until SetTrackingNumber runs.
        /// </summary>
        public OrderDetails(int userId, string number, string name, string street, string city, string province, string country, string countryEn, string countryCn, string postcode, string phone, string email, string senderName, string senderStreet, string senderCity, string senderProvince, string senderCountry, string senderPostcode, string senderPhone, string trackingNumber, string channel, BatteryStatus batteryStatus, bool isSupportRefund, string tradeNameEn, string tradeNameCn, int quantity, double declareAmount, double declareWeight, double trialFreight, string skuCodes, string shopName, string remark, OrderProduct[] productList, DateTime updateTime, string postAccountId, string postAccountName, string postAccountAddress, string postReturnPostOffice)
            : this(number, name, street, city, province, country, countryEn, countryCn, postcode, phone, email, senderName, senderStreet, senderCity, senderProvince, senderCountry, senderPostcode, senderPhone, channel, batteryStatus, isSupportRefund, tradeNameEn, tradeNameCn, quantity, declareAmount, declareWeight, trialFreight, skuCodes, shopName, remark, productList, updateTime) {
            this.UserId = userId;
            this.TrackingNumber = trackingNumber;
            this.PostAccountId = postAccountId;
            this.PostAccountName = postAccountName;
            this.PostAccountAddress = postAccountAddress;
            this.PostReturnPostOffice = postReturnPostOffice;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="number">内单号</param>
        /// <param name="name">收件人</param>
        /// <param name="street">收件人街道</param>
        /// <param name="city">收件人城市</param>
        /// <param name="province">收件人省、州</param>
        /// <param name="country">国家简称</param>
        /// <param name="countryEn">国家英文名</param>
        /// <param name="countryCn">国家中文名</param>
        /// <param name="postcode">收件人邮编</param>
        /// <param name="phone">收件人电话</param>
        /// <param name="email">收件人电子邮箱</param>
        /// <param name="senderName">寄件人</param>
        /// <param name="senderStreet">寄件人街道</param>
        /// <param name="senderCity">寄件人城市</param>
        /// <param name="senderProvince">寄件人省、州</param>
        /// <param name="senderCountry">寄件人国家</param>
        /// <param name="senderPostcode">寄件人邮编</param>
        /// <param name="senderPhone">寄件人电话</param>
        /// <param name="channel">物流渠道</param>
        /// <param name="batteryStatus">电池信息</param>
        /// <param name="isSupportRefund">是否支持退款</param>
        /// <param name="tradeNameEn">英文品名</param>
        /// <param name="tradeNameCn">中文品名</param>
        /// <param name="quantity">数量</param>
        /// <param name="declareAmount">报关价格，大于零</param>
        /// <param name="declareWeight">报关重量，大于零</param>
        /// <param name="trialFreight">试算运费</param>
        /// <param name="skuCodes">配货信息</param>
        /// <param name="shopName">店铺名称</param>
        /// <param name="remark">备注</param>
        /// <param name="productList">商品列表。</param>
        /// <param name="updateTime">更新时间。</param>
        public OrderDetails(string number, string name, string street, string city, string province, string country, string countryEn, string countryCn, string postcode, string phone, string email, string senderName, string senderStreet, string senderCity, string senderProvince, string senderCountry, string senderPostcode, string senderPhone, string channel, BatteryStatus batteryStatus, bool isSupportRefund, string tradeNameEn, string tradeNameCn, int quantity, double declareAmount, double declareWeight, double trialFreight, string skuCodes, string shopName, string remark, OrderProduct[] productList, DateTime updateTime)
            : base(number, channel, country, countryEn, countryCn, batteryStatus, isSupportRefund, declareWeight) {
            // The recipient name is stored as given. Only the street and SKU text below are
            // rewritten.
            this.Name = name;
            // Line breaks in the street become ", ". The "\r\n" pair is replaced first so a
            // Windows break yields one separator, not two; for example, "Room 5\r\nMain St\nNorth"
            // becomes "Room 5, Main St, North". Null or empty gives an empty string, which Vieify
            // then reports as missing.
            if (!string.IsNullOrEmpty(street)) {
                this.Street = street.Replace("\r\n", ", ").Replace("\r", ", ").Replace("\n", ", ");
            }
            else {
                this.Street = string.Empty;
            }
            this.City = city;
            this.Province = province;
            this.Postcode = postcode;
            this.Phone = phone;
            this.Email = email;
            this.SenderName = senderName;
            this.SenderStreet = senderStreet;
            this.SenderCity = senderCity;
            this.SenderProvince = senderProvince;
            this.SenderCountry = senderCountry;
            this.SenderPostcode = senderPostcode;
            this.SenderPhone = senderPhone;
            this.TradeNameEn = tradeNameEn;
            this.TradeNameCn = tradeNameCn;
            this.Quantity = quantity;
            this.DeclareAmount = declareAmount;
            // Trial freight is stored unrounded and unchecked, unlike the rounded fees in
            // ChannelDetails.
            this.TrialFreight = trialFreight;
            // Each SKU line break becomes a full-width "；", with "\r\n" replaced first so it
            // counts once; for example, "A1\r\nB2\nC3" becomes "A1；B2；C3". Null or empty gives an
            // empty string, which Vieify accepts because SKU codes are optional.
            if (!string.IsNullOrEmpty(skuCodes)) {
                this.SkuCodes = skuCodes.Replace("\r\n", "；").Replace("\r", "；").Replace("\n", "；");
            }
            else {
                this.SkuCodes = string.Empty;
            }
            this.ShopName = shopName;
            this.Remark = remark;

            // A null list is stored as an empty array so code reading ProductList need not test
            // for null. Objects read from JSON skip this constructor, so they keep their street
            // and SKU text as sent and may still have a null ProductList.
            if (productList == null) {
                this.ProductList = new OrderProduct[0];
            }
            else {
                this.ProductList = productList;
            }
            this.UpdateTime = updateTime;
        }

        /// <summary>
        /// 验证必填项。
        /// </summary>
        /// <param name="message">验证时的错误信息。</param>
        /// <returns>验证是否成功。</returns>
        public bool Vieify(out string message) {
            // Collects every failed rule instead of stopping at the first, so one call reports all
            // problems. Lengths come from ByteCount, where any char above 255 counts twice. A name
            // of 32 Chinese characters measures 64 and fails the 63-byte limit, while 63 ASCII
            // letters pass.
            List<string> messages = new List<string>();

            // For each required field the blank test comes first and the length test runs only in
            // the else branch, so a blank value yields one message, not two.
            if (string.IsNullOrWhiteSpace(this.Number)) {
                messages.Add("单号不能为空");
            }
            else if (this.Number.ByteCount() > 30) {
                messages.Add("单号不能超过30个字节");
            }

            if (string.IsNullOrWhiteSpace(this.Channel)) {
                messages.Add("物流渠道不能为空");
            }
            else if (this.Channel.ByteCount() > 15) {
                messages.Add("物流渠道不能超过15个字节");
            }

            if (string.IsNullOrWhiteSpace(this.Name)) {
                messages.Add("收件人不能为空");
            }
            else if (this.Name.ByteCount() > 63) {
                messages.Add("收件人不能超过63个字节");
            }

            if (string.IsNullOrWhiteSpace(this.Street)) {
                messages.Add("收件人街道不能为空");
            }
            else if (this.Street.ByteCount() > 254) {
                messages.Add("收件人街道不能超过254个字节");
            }

            if (string.IsNullOrWhiteSpace(this.City)) {
                messages.Add("收件人城市不能为空");
            }
            else if (this.City.ByteCount() > 127) {
                messages.Add("收件人城市不能超过127个字节");
            }

            if (string.IsNullOrWhiteSpace(this.Province)) {
                messages.Add("收件人省、州不能为空");
            }
            else if (this.Province.ByteCount() > 63) {
                messages.Add("收件人省、州不能超过63个字节");
            }

            if (string.IsNullOrWhiteSpace(this.Country)) {
                messages.Add("收件人国家简称不能为空");
            }
            else if (this.Country.ByteCount() > 63) {
                messages.Add("收件人国家简称不能超过63个字节");
            }

            if (string.IsNullOrWhiteSpace(this.Postcode)) {
                messages.Add("收件人邮编不能为空");
            }
            else if (this.Postcode.ByteCount() > 15) {
                messages.Add("收件人邮编不能超过15个字节");
            }

            if (string.IsNullOrWhiteSpace(this.Phone)) {
                messages.Add("收件人电话不能为空");
            }
            else if (this.Phone.ByteCount() > 63) {
                messages.Add("收件人电话不能超过63个字节");
            }

            // Email is optional: ByteCount returns 0 for null, so only an over-long value is
            // reported.
            if (this.Email.ByteCount() > 63) {
                messages.Add("收件人电子邮箱不能超过63个字节");
            }

            // Sender rules come from the static VerifySender and are added at this point, so
            // messages follow field order: recipient, then sender, then goods.
            messages.AddRange(VerifySender(this.SenderName, this.SenderStreet, this.SenderCity, this.SenderProvince, this.SenderCountry, this.SenderPostcode, this.SenderPhone));

            if (string.IsNullOrWhiteSpace(this.TradeNameEn)) {
                messages.Add("英文品名不能为空");
            }
            else if (this.TradeNameEn.ByteCount() > 254) {
                messages.Add("英文品名不能超过254个字节");
            }

            // The Chinese trade name, SKU codes and remark are optional and only length-checked. A
            // null TradeNameCn or Remark measures 0.
            if (this.TradeNameCn.ByteCount() > 63) {
                messages.Add("中文品名不能超过63个字节");
            }

            // Quantity, DeclareAmount and DeclareWeight must each be strictly positive, so 0 fails
            // just as negatives do.
            if (this.Quantity <= 0) {
                messages.Add("数量必须大于零");
            }

            if (this.DeclareAmount <= 0) {
                messages.Add("报关价必须大于零");
            }

            if (this.DeclareWeight <= 0) {
                messages.Add("报关重量必须大于零");
            }

            // SkuCodes is never null after the constructor. Because "；" is above 255 it counts as
            // two bytes, so a "\n" of 1 byte grows to 2, while a "\r\n" stays at 2.
            if (this.SkuCodes.ByteCount() > 254) {
                messages.Add("配货信息不能超过254个字节");
            }

            if (this.Remark.ByteCount() > 63) {
                messages.Add("备注不能超过63个字节");
            }

            // On success the message is the empty string. On failure the texts are joined by
            // Environment.NewLine, one per line, in the order they were checked.
            if (messages.Count == 0) {
                message = string.Empty;
                return true;
            }
            else {
                message = string.Join(Environment.NewLine, messages);
                return false;
            }
        }

        /// <summary>
        /// 验证寄件人信息是否正确。
        /// </summary>
        /// <param name="senderName">寄件人名称。</param>
        /// <param name="senderStreet">寄件人街道。</param>
        /// <param name="senderCity">寄件人城市。</param>
        /// <param name="senderProvince">寄件人省洲。</param>
        /// <param name="senderCountry">寄件人国家。</param>
        /// <param name="senderPostcode">寄件人邮编。</param>
        /// <param name="senderPhone">寄件人联系方式。</param>
        /// <returns>验证出错信息。</returns>
        public static List<string> VerifySender(string senderName, string senderStreet, string senderCity, string senderProvince, string senderCountry, string senderPostcode, string senderPhone) {
            // Static, so sender data can be checked without building an OrderDetails. Every field
            // is required and length-limited, each through a blank test followed by a length test.
            // A new list is returned on each call, and an empty list means the sender passed.
            List<string> messages = new List<string>();

            if (string.IsNullOrWhiteSpace(senderName)) {
                messages.Add("寄件人不能为空");
            }
            else if (senderName.ByteCount() > 127) {
                messages.Add("寄件人不能超过63个字节");
            }

            if (string.IsNullOrWhiteSpace(senderStreet)) {
                messages.Add("寄件人街道不能为空");
            }
            else if (senderStreet.ByteCount() > 127) {
                messages.Add("寄件人街道不能超过254个字节");
            }

            if (string.IsNullOrWhiteSpace(senderCity)) {
                messages.Add("寄件人城市不能为空");
            }
            else if (senderCity.ByteCount() > 63) {
                messages.Add("寄件人城市不能超过127个字节");
            }

            if (string.IsNullOrWhiteSpace(senderProvince)) {
                messages.Add("寄件人省、州不能为空");
            }
            else if (senderProvince.ByteCount() > 30) {
                messages.Add("寄件人省、州不能超过63个字节");
            }

            if (string.IsNullOrWhiteSpace(senderCountry)) {
                messages.Add("寄件人国家不能为空");
            }
            else if (senderCountry.ByteCount() > 63) {
                messages.Add("寄件人国家不能超过63个字节");
            }

            if (string.IsNullOrWhiteSpace(senderPostcode)) {
                messages.Add("寄件人邮编不能为空");
            }
            else if (senderPostcode.ByteCount() > 15) {
                messages.Add("寄件人邮编不能超过15个字节");
            }

            if (string.IsNullOrWhiteSpace(senderPhone)) {
                messages.Add("寄件人电话不能为空");
            }
            else if (senderPhone.ByteCount() > 63) {
                messages.Add("寄件人电话不能超过63个字节");
            }

            // Callers may append to or keep the returned list, since nothing else holds it.
            return messages;
        }

        /// <summary>
        /// 添加邮政相关信息
        /// </summary>
        /// <param name="result">运转号基础信息</param>
        public void SetTrackingNumber(TrackingNumberBasic result) {
            // Overwrites the tracking number and all four post-office fields from one result,
            // including with any null values the result carries. A null result throws
            // NullReferenceException before anything is changed.
            this.TrackingNumber = result.TrackingNumber;
            this.PostAccountAddress = result.PostAccountAddress;
            this.PostAccountId = result.PostAccountId;
            this.PostAccountName = result.PostAccountName;
            this.PostReturnPostOffice = result.PostReturnPostOffice;
        }
    }

    /// <summary>
    /// 交易记录
    /// </summary>
    [DataContract]
    public class PaymentRecord {
        /// <summary>
        /// 交易日期
        /// </summary>
        [DataMember]
        public DateTime Date { get; private set; }
        /// <summary>
        /// 交易类型
        /// </summary>
        [DataMember]
        public PaymentType Type { get; private set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMember]
        public decimal Amount { get; private set; }
        /// <summary>
        /// 凭证
        /// </summary>
        [DataMember]
        public string Voucher { get; private set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="date">交易日期</param>
        /// <param name="type">交易类型</param>
        /// <param name="amount">金额</param>
        /// <param name="voucher">凭证</param>
        public PaymentRecord(DateTime date, PaymentType type, decimal amount, string voucher) {
            // Values are stored without any check. Amount is a decimal, so it keeps exact decimal
            // digits, unlike the double freight values elsewhere.
            this.Date = date;
            this.Type = type;
            this.Amount = amount;
            this.Voucher = voucher;
        }
    }

    /// <summary>
    /// 打印订单标签对象
    /// </summary>
    [DataContract]
    public class PrintInfo {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="numberList">内单号列表</param>
        /// <param name="paperSize">纸张规格</param>
        /// <param name="hasInvoice">是否包含发票</param>
        public PrintInfo(string[] numberList, PaperSize paperSize, bool hasInvoice) {
            // A null or empty array is rejected with ArgumentNullException. The elements
            // themselves are not checked, and the array is stored by reference, so later changes
            // by the caller show through NumberList.
            if (numberList == null || numberList.Length == 0) {
                throw new ArgumentNullException("numberList");
            }

            this.NumberList = numberList;
            this.PaperSize = paperSize;
            this.HasInvoice = hasInvoice;
        }

        /// <summary>
        /// 内单号列表
        /// </summary>
        [DataMember]
        public string[] NumberList { get; private set; }
        /// <summary>
        /// 纸张规格
        /// </summary>
        [DataMember]
        public PaperSize PaperSize { get; private set; }
        /// <summary>
        /// 是否包含发票
        /// </summary>
        [DataMember]
        public bool HasInvoice { get; private set; }
    }
}
