/*
 * Describes a full shipping order on top of OrderBasic: recipient and sender addresses, goods
 * names, quantity, declared value, trial freight, pick list, product lines and optional
 * post-office account data. The shorter constructor fills the order and folds line breaks in the
 * street and pick-list text. The longer one chains to it and then adds the seller id, tracking
 * number and post-account fields. Nothing beyond OrderBasic's required fields is checked until
 * Vieify is called. Vieify gathers every failed rule into one message and hands the sender checks
 * to the static VerifySender, which can also be called on its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 订单详细
    /// </summary>
    [DataContract]
    public class OrderDetails : OrderBasic
    {
        #region 构造...

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="userId">卖家编号</param>
        /// <param name="number"></param>
        /// <param name="name">收件人</param>
        /// <param name="street">收件人街道</param>
        /// <param name="city">收件人城市</param>
        /// <param name="province">收件人省、州</param>
        /// <param name="country">收件人国家简称</param>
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
        /// <param name="batteryStatus">带电状态</param>
        /// <param name="isSupportRefund">是否支持退货</param>
        /// <param name="tradeNameEn">英文品名</param>
        /// <param name="tradeNameCn">中文品名</param>
        /// <param name="quantity">数量</param>
        /// <param name="declareAmount">报关价</param>
        /// <param name="declareWeight">报关重量</param>
        /// <param name="trialFreight">试算运费</param>
        /// <param name="skuCodes">配货信息</param>
        /// <param name="shopName">订单店铺名称</param>      
        /// <param name="remark">备注</param>
        /// <param name="updateTime">最后更新时间</param>
        /// <param name="productList">订单详情列表</param>
        /// <param name="trackingNumber">追踪号</param>
        /// <param name="postAccountId">揽收/退货的邮局账户编号，没有则传空</param>
        /// <param name="postAccountName">揽收/退货的邮局账户的姓名，没有则传空</param>
        /// <param name="postAccountAddress">揽收/退货的邮局账户的地址，没有则传空</param>
        /// <param name="postReturnPostOffice">退货地邮局，没有则传空</param>
        public OrderDetails(int userId, string number, string name, string street, string city, string province, string country, string countryEn, string countryCn, string postcode, string phone, string email, string senderName, string senderStreet, string senderCity, string senderProvince, string senderCountry, string senderPostcode, string senderPhone,string trackingNumber, string channel, BatteryStatus batteryStatus, bool isSupportRefund, string tradeNameEn, string tradeNameCn, int quantity, double declareAmount, double declareWeight, double trialFreight, string skuCodes, string shopName, string remark, OrderProduct[] productList, DateTime updateTime, string postAccountId, string postAccountName, string postAccountAddress, string postReturnPostOffice)
            : this(number, name, street, city, province, country, countryEn, countryCn, postcode, phone, email, senderName, senderStreet, senderCity, senderProvince, senderCountry, senderPostcode, senderPhone, channel, batteryStatus, isSupportRefund, tradeNameEn, tradeNameCn, quantity, declareAmount, declareWeight, trialFreight, skuCodes, shopName, remark, productList, updateTime)
        {
            // These six values are set only by this constructor. An order built through the
            // shorter constructor keeps UserId at 0 and the tracking and post-account strings at
            // null.
            UserId = userId;
            TrackingNumber = trackingNumber;
            PostAccountId = postAccountId;
            PostAccountName = postAccountName;
            PostAccountAddress = postAccountAddress;
            PostReturnPostOffice = postReturnPostOffice;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="number"></param>
        /// <param name="name">收件人</param>
        /// <param name="street">收件人街道</param>
        /// <param name="city">收件人城市</param>
        /// <param name="province">收件人省、州</param>
        /// <param name="country">收件人国家简称</param>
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
        /// <param name="batteryStatus">带电状态</param>
        /// <param name="isSupportRefund">是否支持退货</param>
        /// <param name="tradeNameEn">英文品名</param>
        /// <param name="tradeNameCn">中文品名</param>
        /// <param name="quantity">数量</param>
        /// <param name="declareAmount">报关价</param>
        /// <param name="declareWeight">报关重量</param>
        /// <param name="trialFreight">试算运费</param>
        /// <param name="skuCodes">配货信息</param>
        /// <param name="shopName">订单店铺名称</param>
        /// <param name="remark">备注</param>
        /// <param name="updateTime">最后更新时间</param>
        /// <param name="productList">订单详情列表</param>        
        public OrderDetails(string number, string name, string street, string city, string province, string country, string countryEn, string countryCn, string postcode, string phone, string email, string senderName, string senderStreet, string senderCity, string senderProvince, string senderCountry, string senderPostcode, string senderPhone, string channel, BatteryStatus batteryStatus, bool isSupportRefund, string tradeNameEn, string tradeNameCn, int quantity, double declareAmount, double declareWeight, double trialFreight, string skuCodes, string shopName, string remark, OrderProduct[] productList, DateTime updateTime)
            : base(number, channel, country, countryEn, countryCn, batteryStatus, isSupportRefund, declareWeight)
        {
            // This runs after OrderBasic has already rejected a blank number, channel or country,
            // so a throw there stops construction before any field below is set.
            Name = name;

            // Folds multi-line street text onto one line. "\r\n" is replaced first so a Windows
            // line break becomes one ", " rather than two; for example "12 Main St\r\nApt 4"
            // becomes "12 Main St, Apt 4". Null or empty input is stored as an empty string, which
            // Vieify then reports as missing.
            if (!string.IsNullOrEmpty(street))
                Street = street.Replace("\r\n", ", ").Replace("\r", ", ").Replace("\n", ", ");
            else
                Street = string.Empty;

            // The remaining recipient and sender fields are stored exactly as passed, with no
            // trimming, so Vieify later sees the caller's values unchanged.
            City = city;
            Province = province;
            Postcode = postcode;
            Phone = phone;
            Email = email;
            SenderName = senderName;
            SenderStreet = senderStreet;
            SenderCity = senderCity;
            SenderProvince = senderProvince;
            SenderCountry = senderCountry;
            SenderPostcode = senderPostcode;
            SenderPhone = senderPhone;
            TradeNameEn = tradeNameEn;
            TradeNameCn = tradeNameCn;
            Quantity = quantity;
            DeclareAmount = declareAmount;
            TrialFreight = trialFreight;

            // Uses the same line-break folding as the street but joins with the full-width
            // semicolon, so "A1\nB2" becomes "A1；B2". Null or empty input becomes an empty string.
            if (!string.IsNullOrEmpty(skuCodes))
                SkuCodes = skuCodes.Replace("\r\n", "；").Replace("\r", "；").Replace("\n", "；");
            else
                SkuCodes = string.Empty;

            ShopName = shopName;
            Remark = remark;

            // A null product list is replaced by an empty array, so readers of ProductList can
            // enumerate it without a null check.
            if (productList == null)
                ProductList = new OrderProduct[0];
            else
                ProductList = productList;
            UpdateTime = updateTime;
        }

        #endregion

        /// <summary>
        /// 卖家编号
        /// </summary>
        [DataMember]
        public int UserId
        {
            get;
            private set;
        }

        /// <summary>
        /// 收件人
        /// </summary>
        [DataMember]
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// 收件人街道
        /// </summary>
        [DataMember]
        public string Street
        {
            get;
            private set;
        }

        /// <summary>
        /// 收件人街道
        /// </summary>
        [DataMember]
        public string Street2
        {
            get;
            private set;
        }

        /// <summary>
        /// 收件人城市
        /// </summary>
        [DataMember]
        public string City
        {
            get;
            private set;
        }

        /// <summary>
        /// 收件人省、州
        /// </summary>
        [DataMember]
        public string Province
        {
            get;
            private set;
        }

        /// <summary>
        /// 收件人邮编
        /// </summary>
        [DataMember]
        public string Postcode
        {
            get;
            private set;
        }

        /// <summary>
        /// 收件人电话
        /// </summary>
        [DataMember]
        public string Phone
        {
            get;
            private set;
        }

        /// <summary>
        /// 收件人电子邮箱
        /// </summary>
        [DataMember]
        public string Email
        {
            get;
            private set;
        }

        /// <summary>
        /// 英文品名
        /// </summary>
        [DataMember]
        public string TradeNameEn
        {
            get;
            private set;
        }

        /// <summary>
        /// 中文品名
        /// </summary>
        [DataMember]
        public string TradeNameCn
        {
            get;
            private set;
        }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public int Quantity
        {
            get;
            private set;
        }

        /// <summary>
        /// 报关价
        /// </summary>
        [DataMember]
        public double DeclareAmount
        {
            get;
            private set;
        }

        /// <summary>
        /// 试算运费
        /// </summary>
        [DataMember]
        public double TrialFreight
        {
            get;
            private set;
        }

        /// <summary>
        /// 配货信息
        /// </summary>
        [DataMember]
        public string SkuCodes
        {
            get;
            private set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remark
        {
            get;
            private set;
        }

        /// <summary>
        /// 物流号
        /// </summary>
        [DataMember]
        public string TrackingNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// 揽收/退货的邮局账户编号
        /// </summary>
        [DataMember]
        public string PostAccountId
        {
            get;
            private set;
        }

        /// <summary>
        /// 揽收/退货的姓名
        /// </summary>
        [DataMember]
        public string PostAccountName
        {
            get;
            private set;
        }

        /// <summary>
        /// 揽收/退货的地址
        /// </summary>
        [DataMember]
        public string PostAccountAddress
        {
            get;
            private set;
        }

        /// <summary>
        /// 退货地邮局
        /// </summary>
        [DataMember]
        public string PostReturnPostOffice
        {
            get;
            private set;
        }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        [DataMember]
        public DateTime UpdateTime
        {
            get;
            private set;
        }

        /// <summary>
        /// 寄件人
        /// </summary>
        [DataMember]
        public string SenderName
        {
            get;
            private set;
        }

        /// <summary>
        /// 寄件人街道
        /// </summary>
        [DataMember]
        public string SenderStreet
        {
            get;
            private set;
        }

        /// <summary>
        /// 寄件人城市
        /// </summary>
        [DataMember]
        public string SenderCity
        {
            get;
            private set;
        }

        /// <summary>
        /// 寄件人省、州
        /// </summary>
        [DataMember]
        public string SenderProvince
        {
            get;
            private set;
        }

        /// <summary>
        /// 寄件人国家
        /// </summary>
        [DataMember]
        public string SenderCountry
        {
            get;
            private set;
        }

        /// <summary>
        /// 寄件人邮编
        /// </summary>
        [DataMember]
        public string SenderPostcode
        {
            get;
            private set;
        }

        /// <summary>
        /// 寄件人电话
        /// </summary>
        [DataMember]
        public string SenderPhone
        {
            get;
            private set;
        }

        /// <summary>
        /// 订单店铺名称
        /// </summary>
        [DataMember]
        public string ShopName
        {
            get;
            private set;
        }

        /// <summary>
        /// 订单详情列表
        /// </summary>
        [DataMember]
        public OrderProduct[] ProductList
        {
            // Never null after construction. A non-null array passed in is assigned by reference,
            // so later changes to the caller's array show up here.
            get;
            private set;
        }

        #region 验证方法...

        /// <summary>
        /// 验证...
        /// </summary>
        /// <param name="message">验证信息</param>
        /// <returns>是否验证通过</returns>
        public bool Vieify(out string message)
        {
            // Every rule is checked even after one fails, so the caller gets the full list of
            // problems at once instead of only the first.
            var list = new List<string>();

            // Required text fields follow one pattern. Null, empty or whitespace-only text gives
            // the "cannot be empty" message, and only non-blank text is then measured with
            // EntityHelper.ByteCount against the field's limit. Each field therefore adds at most
            // one message, and limits are in bytes as that helper counts them, not in characters.
            if (string.IsNullOrWhiteSpace(Number))
                list.Add("单号不能为空");
            else if (EntityHelper.ByteCount(Number) > 30)
                list.Add("单号不能超过30个字节");

            if (string.IsNullOrWhiteSpace(Channel))
                list.Add("物流渠道不能为空");
            else if (EntityHelper.ByteCount(Channel) > 15)
                list.Add("物流渠道不能超过15个字节");

            // Recipient limits run from 15 bytes for the postcode to 254 for the street. City
            // allows 127 bytes, while name, province, country code and phone allow 63 each.
            if (string.IsNullOrWhiteSpace(Name))
                list.Add("收件人不能为空");
            else if (EntityHelper.ByteCount(Name) > 63)
                list.Add("收件人不能超过63个字节");

            if (string.IsNullOrWhiteSpace(Street))
                list.Add("收件人街道不能为空");
            else if (EntityHelper.ByteCount(Street) > 254)
                list.Add("收件人街道不能超过254个字节");

            if (string.IsNullOrWhiteSpace(City))
                list.Add("收件人城市不能为空");
            else if (EntityHelper.ByteCount(City) > 127)
                list.Add("收件人城市不能超过127个字节");

            if (string.IsNullOrWhiteSpace(Province))
                list.Add("收件人省、州不能为空");
            else if (EntityHelper.ByteCount(Province) > 63)
                list.Add("收件人省、州不能超过63个字节");

            if (string.IsNullOrWhiteSpace(Country))
                list.Add("收件人国家简称不能为空");
            else if (EntityHelper.ByteCount(Country) > 63)
                list.Add("收件人国家简称不能超过63个字节");

            if (string.IsNullOrWhiteSpace(Postcode))
                list.Add("收件人邮编不能为空");
            else if (EntityHelper.ByteCount(Postcode) > 15)
                list.Add("收件人邮编不能超过15个字节");

            if (string.IsNullOrWhiteSpace(Phone))
                list.Add("收件人电话不能为空");
            else if (EntityHelper.ByteCount(Phone) > 63)
                list.Add("收件人电话不能超过63个字节");

            // Email, the Chinese trade name, the pick list and the remark have no emptiness check
            // here; only their byte length is limited.
            if (EntityHelper.ByteCount(Email) > 63)
                list.Add("收件人电子邮箱不能超过63个字节");

            // Sender rules live in VerifySender so they can run without a full order. The channel
            // is passed along because it decides whether sender text must pass the Latin-only
            // pattern.
            list.AddRange(VerifySender(Channel, SenderName, SenderStreet, SenderCity, SenderProvince, SenderCountry, SenderPostcode, SenderPhone));

            // The English trade name is required and may take up to 254 bytes, while the Chinese
            // name below is only length-limited, to 63 bytes.
            if (string.IsNullOrWhiteSpace(TradeNameEn))
                list.Add("英文品名不能为空");
            else if (EntityHelper.ByteCount(TradeNameEn) > 254)
                list.Add("英文品名不能超过254个字节");

            if (EntityHelper.ByteCount(TradeNameCn) > 63)
                list.Add("中文品名不能超过63个字节");

            // Quantity, declared amount and the declared weight inherited from OrderBasic must all
            // be strictly positive; zero or a negative value each adds a message.
            if (Quantity <= 0)
                list.Add("数量必须大于零");

            if (DeclareAmount <= 0)
                list.Add("报关价必须大于零");

            if (DeclareWeight <= 0)
                list.Add("报关重量必须大于零");

            if (EntityHelper.ByteCount(SkuCodes) > 254)
                list.Add("配货信息不能超过254个字节");

            if (EntityHelper.ByteCount(Remark) > 63)
                list.Add("备注不能超过63个字节");

            // Success is reported only when no rule added a message, and message is then the empty
            // string rather than null.
            if (list.Count == 0)
            {
                message = string.Empty;
                return true;
            }
            else
            {
                // Messages are joined with Environment.NewLine in the order the checks run. For
                // example, a blank phone and a quantity of 0 yield two lines, with the phone
                // message first.
                message = string.Join(Environment.NewLine, list);
                return false;
            }
        }

        /// <summary>
        /// 验证寄件人
        /// </summary>
        /// <param name="senderName">寄件人名称</param>
        /// <param name="senderStreet">寄件人街道</param>
        /// <param name="senderCity">寄件人城市</param>
        /// <param name="senderProvince">寄件人省、州</param>
        /// <param name="senderCountry">寄件人国家简称</param>
        /// <param name="senderPostcode">寄件人邮编</param>
        /// <param name="senderPhone">寄件人电话</param>
        /// <returns>验证结果</returns>
        public static List<string> VerifySender(string channel, string senderName, string senderStreet, string senderCity, string senderProvince, string senderCountry, string senderPostcode, string senderPhone)
        {
            // Returns a fresh list that is empty when every sender field passes, so callers can
            // merge it into their own messages with AddRange.
            var list = new List<string>();

            // Each sender field is checked in up to three steps, stopping at the first failure:
            // blank, then byte length, then character set. An over-long name is therefore reported
            // for length only, even if it also holds non-Latin characters. The byte limits checked
            // are 127 for name and street, 63 for city, country and phone, 30 for province and 15
            // for postcode.
            if (string.IsNullOrWhiteSpace(senderName))
                list.Add("寄件人不能为空");
            else if (EntityHelper.ByteCount(senderName) > 127)
                list.Add("寄件人不能超过127个字节");
            else if (!ChannelBasic.IsPack(channel))
            {
                // EnglishRegex accepts a string only if every character lies between U+0000 and
                // U+00FF. ASCII letters, digits, punctuation and Latin-1 accented letters pass,
                // while Chinese text fails; for example "Shenzhen" passes and "深圳" fails. This
                // check is skipped when ChannelBasic.IsPack matches the channel.
                if (!EnglishRegex.IsMatch(senderName))
                    list.Add("寄件人必须是英文");
            }


            if (string.IsNullOrWhiteSpace(senderStreet))
                list.Add("寄件人街道不能为空");
            else if (EntityHelper.ByteCount(senderStreet) > 127)
                list.Add("寄件人街道不能超过254个字节");
            else if (!ChannelBasic.IsPack(channel))
            {
                if (!EnglishRegex.IsMatch(senderStreet))
                    list.Add("寄件人街道必须是英文");

            }

            if (string.IsNullOrWhiteSpace(senderCity))
                list.Add("寄件人城市不能为空");
            else if (EntityHelper.ByteCount(senderCity) > 63)
                list.Add("寄件人城市不能超过127个字节");
            else if (!ChannelBasic.IsPack(channel))
            {
                if (!EnglishRegex.IsMatch(senderCity))
                    list.Add("寄件人城市必须是英文");
            }
            if (string.IsNullOrWhiteSpace(senderProvince))
                list.Add("寄件人省、州不能为空");
            else if (EntityHelper.ByteCount(senderProvince) > 30)
                list.Add("寄件人省、州不能超过63个字节");
            else if (!ChannelBasic.IsPack(channel))
            {
                if (!EnglishRegex.IsMatch(senderProvince))
                    list.Add("寄件人省、州必须是英文");

            }

            if (string.IsNullOrWhiteSpace(senderCountry))
                list.Add("寄件人国家不能为空");
            else if (EntityHelper.ByteCount(senderCountry) > 63)
                list.Add("寄件人国家不能超过63个字节");
            else if (!ChannelBasic.IsPack(channel))
            {
                if (!EnglishRegex.IsMatch(senderCountry))
                    list.Add("寄件人国家必须是英文");
            }

            // Postcode and phone differ from the other sender fields: their character check runs
            // for every channel, including the one IsPack matches.
            if (string.IsNullOrWhiteSpace(senderPostcode))
                list.Add("寄件人邮编不能为空");
            else if (EntityHelper.ByteCount(senderPostcode) > 15)
                list.Add("寄件人邮编不能超过15个字节");
            else
            {
                if (!EnglishRegex.IsMatch(senderPostcode))
                    list.Add("寄件人邮编必须是英文");
            }

            if (string.IsNullOrWhiteSpace(senderPhone))
                list.Add("寄件人电话不能为空");
            else if (EntityHelper.ByteCount(senderPhone) > 63)
                list.Add("寄件人电话不能超过63个字节");
            else
            {
                if (!EnglishRegex.IsMatch(senderPhone))
                    list.Add("寄件人电话必须是英文");
            }
            // Messages appear in field order: name, street, city, province, country, postcode,
            // phone.
            return list;
        }
        #endregion        

        #region 验证规则
        /// <summary>
        /// 英文验证规则
        /// </summary>
        private static readonly Regex EnglishRegex = new Regex(@"^[\x00-\xFF]*$");
        #endregion
    }
}
