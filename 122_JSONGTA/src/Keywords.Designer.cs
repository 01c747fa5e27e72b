namespace JSON.GTA
{
    /// <summary>
    /// 各处共用的字段名、按钮文字与打印模板关键字（Keywords.resx）
    /// </summary>
    public class Keywords
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Keywords", typeof(Keywords).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 全部
        /// </summary>
        public static string All
        {
            get { return ResourceManager.GetString("All", Culture); }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public static string CancelButton
        {
            get { return ResourceManager.GetString("CancelButton", Culture); }
        }

        /// <summary>
        /// 城市
        /// </summary>
        public static string City
        {
            get { return ResourceManager.GetString("City", Culture); }
        }

        /// <summary>
        /// 收件人
        /// </summary>
        public static string ContactName
        {
            get { return ResourceManager.GetString("ContactName", Culture); }
        }

        /// <summary>
        /// 国家
        /// </summary>
        public static string Country
        {
            get { return ResourceManager.GetString("Country", Culture); }
        }

        /// <summary>
        /// 国家（中文）
        /// </summary>
        public static string CountryCN
        {
            get { return ResourceManager.GetString("CountryCN", Culture); }
        }

        /// <summary>
        /// 收件人税号
        /// </summary>
        public static string CRTaxCode
        {
            get { return ResourceManager.GetString("CRTaxCode", Culture); }
        }

        /// <summary>
        /// 发件人税号
        /// </summary>
        public static string CSTaxCode
        {
            get { return ResourceManager.GetString("CSTaxCode", Culture); }
        }

        /// <summary>
        /// 海关编码
        /// </summary>
        public static string CxGCodeA
        {
            get { return ResourceManager.GetString("CxGCodeA", Culture); }
        }

        /// <summary>
        /// 中文申报名称
        /// </summary>
        public static string DeclareNameCn
        {
            get { return ResourceManager.GetString("DeclareNameCn", Culture); }
        }

        /// <summary>
        /// 英文申报名称
        /// </summary>
        public static string DeclareNameEn
        {
            get { return ResourceManager.GetString("DeclareNameEn", Culture); }
        }

        /// <summary>
        /// 申报价格
        /// </summary>
        public static string DeclarePrice
        {
            get { return ResourceManager.GetString("DeclarePrice", Culture); }
        }

        /// <summary>
        /// 申报数量
        /// </summary>
        public static string DeclareQuantity
        {
            get { return ResourceManager.GetString("DeclareQuantity", Culture); }
        }

        /// <summary>
        /// 申报重量
        /// </summary>
        public static string DeclareWeight
        {
            get { return ResourceManager.GetString("DeclareWeight", Culture); }
        }

        /// <summary>
        /// 全部订单
        /// </summary>
        public static string EbayStatusKindForAll
        {
            get { return ResourceManager.GetString("EbayStatusKindForAll", Culture); }
        }

        /// <summary>
        /// 电子邮箱
        /// </summary>
        public static string Email
        {
            get { return ResourceManager.GetString("Email", Culture); }
        }

        /// <summary>
        /// 全部合并
        /// </summary>
        public static string FullMergerButten
        {
            get { return ResourceManager.GetString("FullMergerButten", Culture); }
        }

        /// <summary>
        /// 毛重
        /// </summary>
        public static string GrossWeight
        {
            get { return ResourceManager.GetString("GrossWeight", Culture); }
        }

        /// <summary>
        /// 海关编码
        /// </summary>
        public static string HsCode
        {
            get { return ResourceManager.GetString("HsCode", Culture); }
        }

        /// <summary>
        /// 忽略已合并订单
        /// </summary>
        public static string IgnroeMergedButton
        {
            get { return ResourceManager.GetString("IgnroeMergedButton", Culture); }
        }

        /// <summary>
        /// [仓库名称]
        /// </summary>
        public static string InventoryName
        {
            get { return ResourceManager.GetString("InventoryName", Culture); }
        }

        /// <summary>
        /// [库位]
        /// </summary>
        public static string InventoryPositions
        {
            get { return ResourceManager.GetString("InventoryPositions", Culture); }
        }

        /// <summary>
        /// IOSS编号
        /// </summary>
        public static string IossCode
        {
            get { return ResourceManager.GetString("IossCode", Culture); }
        }

        /// <summary>
        /// [本地备注]
        /// </summary>
        public static string LocalRemark
        {
            get { return ResourceManager.GetString("LocalRemark", Culture); }
        }

        /// <summary>
        /// 手机
        /// </summary>
        public static string Mobile
        {
            get { return ResourceManager.GetString("Mobile", Culture); }
        }

        /// <summary>
        /// 订单号
        /// </summary>
        public static string Number
        {
            get { return ResourceManager.GetString("Number", Culture); }
        }

        /// <summary>
        /// 订单创建时间
        /// </summary>
        public static string OrderCreateTime
        {
            get { return ResourceManager.GetString("OrderCreateTime", Culture); }
        }

        /// <summary>
        /// [订单号]
        /// </summary>
        public static string OrderID
        {
            get { return ResourceManager.GetString("OrderID", Culture); }
        }

        /// <summary>
        /// [订单留言]
        /// </summary>
        public static string OrderMemo
        {
            get { return ResourceManager.GetString("OrderMemo", Culture); }
        }

        /// <summary>
        /// 订单修改时间
        /// </summary>
        public static string OrderModTime
        {
            get { return ResourceManager.GetString("OrderModTime", Culture); }
        }

        /// <summary>
        /// [订单类型]
        /// </summary>
        public static string OrderType
        {
            get { return ResourceManager.GetString("OrderType", Culture); }
        }

        /// <summary>
        /// 电话
        /// </summary>
        public static string Phone
        {
            get { return ResourceManager.GetString("Phone", Culture); }
        }

        /// <summary>
        /// 邮编
        /// </summary>
        public static string Postcode
        {
            get { return ResourceManager.GetString("Postcode", Culture); }
        }

        /// <summary>
        /// [打印时间]
        /// </summary>
        public static string PrintLabelTime
        {
            get { return ResourceManager.GetString("PrintLabelTime", Culture); }
        }

        /// <summary>
        /// [产品属性]
        /// </summary>
        public static string ProductAttr
        {
            get { return ResourceManager.GetString("ProductAttr", Culture); }
        }

        /// <summary>
        /// [产品ID]
        /// </summary>
        public static string ProductID
        {
            get { return ResourceManager.GetString("ProductID", Culture); }
        }

        /// <summary>
        /// [产品名称]
        /// </summary>
        public static string ProductName
        {
            get { return ResourceManager.GetString("ProductName", Culture); }
        }

        /// <summary>
        /// [数量]
        /// </summary>
        public static string ProductQuantity
        {
            get { return ResourceManager.GetString("ProductQuantity", Culture); }
        }

        /// <summary>
        /// [产品备注]
        /// </summary>
        public static string ProductRemark
        {
            get { return ResourceManager.GetString("ProductRemark", Culture); }
        }

        /// <summary>
        /// [SKU]
        /// </summary>
        public static string ProductSku
        {
            get { return ResourceManager.GetString("ProductSku", Culture); }
        }

        /// <summary>
        /// [单位]
        /// </summary>
        public static string ProductUnit
        {
            get { return ResourceManager.GetString("ProductUnit", Culture); }
        }

        /// <summary>
        /// [单价]
        /// </summary>
        public static string ProductUnitPrice
        {
            get { return ResourceManager.GetString("ProductUnitPrice", Culture); }
        }

        /// <summary>
        /// 省/州
        /// </summary>
        public static string Province
        {
            get { return ResourceManager.GetString("Province", Culture); }
        }

        /// <summary>
        /// [发货物流]
        /// </summary>
        public static string SendLogistics
        {
            get { return ResourceManager.GetString("SendLogistics", Culture); }
        }

        /// <summary>
        /// 发货备注
        /// </summary>
        public static string ShippingRemark
        {
            get { return ResourceManager.GetString("ShippingRemark", Culture); }
        }

        /// <summary>
        /// 运输方式
        /// </summary>
        public static string ShippingType
        {
            get { return ResourceManager.GetString("ShippingType", Culture); }
        }

        /// <summary>
        /// 全部订单
        /// </summary>
        public static string StatusKindForAll
        {
            get { return ResourceManager.GetString("StatusKindForAll", Culture); }
        }

        /// <summary>
        /// 指定状态的订单
        /// </summary>
        public static string StatusKindForAssign
        {
            get { return ResourceManager.GetString("StatusKindForAssign", Culture); }
        }

        /// <summary>
        /// [店铺名称]
        /// </summary>
        public static string StoreName
        {
            get { return ResourceManager.GetString("StoreName", Culture); }
        }

        /// <summary>
        /// 街道地址
        /// </summary>
        public static string Street
        {
            get { return ResourceManager.GetString("Street", Culture); }
        }

        /// <summary>
        /// 运单号
        /// </summary>
        public static string TrackingNumber
        {
            get { return ResourceManager.GetString("TrackingNumber", Culture); }
        }

        /// <summary>
        /// [中文品名]
        /// </summary>
        public static string TradeNameCN
        {
            get { return ResourceManager.GetString("TradeNameCN", Culture); }
        }

        /// <summary>
        /// [英文品名]
        /// </summary>
        public static string TradeNameEN
        {
            get { return ResourceManager.GetString("TradeNameEN", Culture); }
        }

        /// <summary>
        /// 多属性输入有误，是否继续？
        /// </summary>
        public static string VariationInputError
        {
            get { return ResourceManager.GetString("VariationInputError", Culture); }
        }

        /// <summary>
        /// VAT税号
        /// </summary>
        public static string VatCode
        {
            get { return ResourceManager.GetString("VatCode", Culture); }
        }
    }
}
