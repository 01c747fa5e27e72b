/*
 * Declares the flat records that carry package-level print data for a "Package" table. PackageItem
 * holds the recipient address, tracking, refund and pickup flags, and shop, order and sender
 * details. PackageItemWithSender adds merged order IDs, a logistics text and a shipping remark,
 * and PackageItemWithSenderAndSku adds a SKU list. All three are plain property bags without
 * logic, so every value must already be in its printable form when assigned.
 */
namespace JSON.GTA.Ali.Print.Models
{
    using JSON.DataTableConverter;
    using System;
    [DataTable("Package")]
    internal class PackageItem
    {
        #region 订单
        /// <summary>
        /// Numeric key kept beside the textual PackageCode; Product rows relate to packages through
        /// PackageCode, not through this ID.
        /// </summary>
        [DataColumn("PackageID", false)]
        public long PackageID { get; set; }
        /// <summary>
        /// 包裹号
        /// </summary>
        [DataColumn("PackageCode", false)]
        public string PackageCode { get; set; }

        [DataColumn("ContactName", false)]
        public string ContactName { get; set; }

        [DataColumn("Country", false)]
        public string Country { get; set; }

        [DataColumn("CountryCN", false)]
        public string CountryCN { get; set; }

        [DataColumn("Province", false)]
        public string Province { get; set; }

        [DataColumn("City", false)]
        public string City { get; set; }

        [DataColumn("Street1", false)]
        public string Street1 { get; set; }

        [DataColumn("Street2", false)]
        public string Street2 { get; set; }

        [DataColumn("Zip", false)]
        public string Zip { get; set; }

        [DataColumn("Tel", false)]
        public string Tel { get; set; }

        [DataColumn("Mobile", false)]
        public string Mobile { get; set; }

        [DataColumn("Fax", false)]
        public string Fax { get; set; }

        /// <summary>
        /// Held as text rather than a bool, unlike IsPickup, so its printed form is whatever string
        /// was assigned.
        /// </summary>
        [DataColumn("IsRefund", false)]
        public string IsRefund { get; set; }

        /// <summary>
        /// A value type, so an unassigned expiration stays DateTime.MinValue instead of null.
        /// </summary>
        [DataColumn("TrackingExpirationTime", false)]
        public DateTime TrackingExpirationTime { get; set; }

        [DataColumn("IsPickup", false)]
        public bool IsPickup { get; set; }

        [DataColumn("BuyersID", false)]
        public string BuyersID { get; set; }

        /// <summary>
        /// Separate from the Sku column of PackageItemWithSenderAndSku, which lists each SKU with
        /// its quantity.
        /// </summary>
        [DataColumn("SkuText", false)]
        public string SkuText { get; set; }

        /// <summary>
        /// Stored as a double, so an amount such as 0.1 is an approximation and is best rounded
        /// when shown.
        /// </summary>
        [DataColumn("ProductAmount", false)]
        public double ProductAmount { get; set; }

        /// <summary>
        /// 账号信息中的当前账号信息
        /// </summary>
        [DataColumn("CurrentShop", false)]
        public string CurrentShop { get; set; }

        /// <summary>
        /// 账号信息中的当前账号信息显示昵称
        /// </summary>
        [DataColumn("CurrentShopDisplayName", false)]
        public string CurrentShopDisplayName { get; set; }

         /// <summary>
         /// An int that stays 0 when never set.
         /// </summary>
         [DataColumn("DeclareNumber", false)]
        public int DeclareNumber { get; set; }

        /// <summary>
        /// 追踪号
        /// </summary>
        [DataColumn("DomesticTrackingNo", false)]
        public string DomesticTrackingNo { get; set; }//邮单号 

        [DataColumn("OrderMemo", false)]
        public string OrderMemo { get; set; }


        /// <summary>
        /// 订单信息中的实际物流
        /// </summary>
        [DataColumn("ActualLogistics", false)]
        public string ActualLogistics { get; set; }

        /// <summary>
        /// 支持打印的物流公司
        /// </summary>
        [DataColumn("LogisticsCompany", false)]
        public string LogisticsCompany { get; set; }

        /*回填发货人信息*/

        [DataColumn("SenderName", false)]
        public string SenderName { get; set; } //发件人 

        /// <summary>
        /// Sits beside the separate province, city and street fields below; nothing here joins them
        /// or checks them against each other.
        /// </summary>
        [DataColumn("SenderAddress", false)]
        public string SenderAddress { get; set; } //发件人地址

        [DataColumn("SenderZip", false)]
        public string SenderZip { get; set; }//发件人邮编 

        [DataColumn("SenderTel", false)]
        public string SenderTel { get; set; } //发件人电话号码 

        [DataColumn("SenderMobile", false)]
        public string SenderMobile { get; set; } //发件人移动电话 

        [DataColumn("SenderCountry", false)]
        public string SenderCountry { get; set; } //发件人国家

        [DataColumn("SenderFax", false)]
        public string SenderFax { get; set; }//发件人传真 

        [DataColumn("SenderProvince", false)]
        public string SenderProvince { get; set; }//发件省份 

        [DataColumn("SenderCity", false)]
        public string SenderCity { get; set; }//发件人城市 

        [DataColumn("SenderStreet", false)]
        public string SenderStreet { get; set; }//发件人街道

        [DataColumn("CpfNo", false)]
        public string CpfNo { get; set; }  //CPF NO

        [DataColumn("IsAEPlus", false)]
        public string IsAEPlus { get; set; } //是否PLUS


        /// <summary>
        /// 速卖通订单类型
        /// </summary>
        [DataColumn("OrderType", false)]
        public string OrderType { get; set; }

        /// <summary>
        /// Also a double and an independent column; nothing here derives it from ProductAmount.
        /// </summary>
        [DataColumn("NoTaxAmount", false)]
        public double NoTaxAmount { get; set; }
        #endregion
    }

    /// <summary>
    /// Shares the "Package" table name with its base. Unlike CollectProductItemWithOrderIds, whose
    /// OrderIDs is computed from a deduplicated list, OrderIDs here is a plain settable string, so
    /// whoever sets it must join the IDs with spaces.
    /// </summary>
    [DataTable("Package")]
    internal class PackageItemWithSender : PackageItem
    {
        /// <summary>
        /// 订单号对应的订单主键编号列表，是多个字符串连接起来的，合并打印用空格作为分割符
        /// 因为清关外语版面上显示OrderID值，所以需要。因为支持合并打印，所以这里支持多个子单合并打印。
        /// </summary>
        [DataColumn("OrderIDs", false)]
        public string OrderIDs { get; set; }

        /// <summary>
        /// 屏蔽方式，有以下2种选择
        /// 1：发货转换模式-对应界面位置:订单-发货功能-转换发货方式
        /// 2：订单统一配置模式-对应界面位置：订单-订单配置-默认物流方式配置
        /// </summary>
        [DataColumn("Logistics", false)]
        public string Logistics { get; set; }
        /// <summary>
        /// 发货备注
        /// </summary>
        [DataColumn("LocalRemark", false)]
        public string LocalRemark { get; set; }
    }

    /// <summary>
    /// 业务混合模式，因为统一报关单需要子单的listSku信息，如果有多个SKU，采用业务混合模式，然后组成报文是最简单的方法了。
    /// </summary>
    internal class PackageItemWithSenderAndSku : PackageItemWithSender
    {
        /// <summary>
        /// Declared only on this most derived class, so the other package classes carry no Sku
        /// value.
        /// </summary>
        [DataColumn("Sku", false)]
        public string Sku { get; set; } //SKU列表:SKU+"X"+数量,例如 SKU1X1 SKU2X3
    }
}
