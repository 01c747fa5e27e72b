using System.ComponentModel.DataAnnotations; 

namespace JSON.GTA.Ali.Entity.Filter
{
    /// <summary>
    /// 过滤属性,(自动生成的枚举值,于 2016年8月2日 9:38:41 创建，正常情况下请不要修改此文件，如果你知道你在做什么,你可以修改，防止重复生成时被覆盖)
    /// </summary>
    public enum FilterFieldEnum:byte
    { 
        /// <summary>
        /// 店铺
        /// </summary>
        [Display(Name = "店铺")] // 店铺
        Shop = 1, 
        /// <summary>
        /// 收件国家
        /// </summary>
        [Display(Name = "收件国家")] // 收件国家
        CountryCode = 2, 
        /// <summary>
        /// 订单金额
        /// </summary>
        [Display(Name = "订单金额")] // 订单金额
        OrderTotalPirce = 3, 
        /// <summary>
        /// 产品总重量
        /// </summary>
        [Display(Name = "产品总重量")] // 产品总重量
        ProductTotalWeight = 4, 
        /// <summary>
        /// 产品报关总价
        /// </summary>
        [Display(Name = "产品报关总价")] // 产品报关总价
        ProductTotalPrice = 5, 
        /// <summary>
        /// 产品数量
        /// </summary>
        [Display(Name = "产品数量")] // 产品数量
        ProductQuantity = 6, 
        /// <summary>
        /// 运费
        /// </summary>
        [Display(Name = "运费")] // 运费
        ShippingCost = 7, 
        /// <summary>
        /// 收件人长度
        /// </summary>
        [Display(Name = "收件人长度")] // 收件人长度
        ReceiverCharCount = 8, 
        /// <summary>
        /// 收件人单词数
        /// </summary>
        [Display(Name = "收件人单词数")] // 收件人单词数
        ReceiverWord = 9, 
        /// <summary>
        /// 订单结束天数
        /// </summary>
        [Display(Name = "订单结束天数")] // 订单结束天数
        OrderFinishDay = 10, 
        /// <summary>
        /// 线上订单状态
        /// </summary>
        [Display(Name = "线上订单状态")] // 线上订单状态
        OrderOnlineStatus = 11, 
        /// <summary>
        /// 发货者类型
        /// </summary>
        [Display(Name = "发货者类型")] // 发货者类型
        SendGoodsOperators = 12, 
        /// <summary>
        /// 商家编码
        /// </summary>
        [Display(Name = "商家编码")] // 商家编码
        ProductSkuCode = 13, 
        /// <summary>
        /// 支付方式
        /// </summary>
        [Display(Name = "支付方式")] // 支付方式
        PaymentMethodList = 14, 
        /// <summary>
        /// 产品名称
        /// </summary>
        [Display(Name = "产品名称")] // 产品名称
        ProductName = 15, 
        /// <summary>
        /// 产品属性
        /// </summary>
        [Display(Name = "产品属性")] // 产品属性
        ProductProperty = 16, 
        /// <summary>
        /// 订单标记
        /// </summary>
        [Display(Name = "订单标记")] // 订单标记
        Mark = 17, 
        /// <summary>
        /// 买家指定物流
        /// </summary>
        [Display(Name = "买家指定物流")] // 买家指定物流
        Logistics = 18, 
        /// <summary>
        /// 实际发货物流
        /// </summary>
        [Display(Name = "实际发货物流")] // 实际发货物流
        LogisticsWay = 19,
        /// <summary>
        /// 地址包含数字
        /// </summary>
        [Display(Name = "地址包含数字")]  // 地址包含数字
        IsContainsNumber=20,
        /// <summary>
        /// 物流状态
        /// </summary>
        [Display(Name = "物流状态")]  // 物流状态
        LogisticsStatus = 21,

        #region Pelvatia
        /// <summary>
        /// AEPlus订单
        /// </summary>
        [Display(Name = "AEPlus订单")]  
        IsAePlusOrder = 22,

        /// <summary>
        /// 中文品名
        /// </summary>
        [Display(Name = "中文品名")]
        ProductNameCn = 23,

        /// <summary>
        /// 英文品名
        /// </summary>
        [Display(Name = "英文品名")]
        ProductNameEn = 24,

        /// <summary>
        /// 买家账号
        /// </summary>
        [Display(Name = "买家账号")]
        BuyerInfoName = 25,

        /// <summary>
        /// 收件人地址
        /// </summary>
        [Display(Name = "收件人地址")]
        RecipientAddress = 26,

        /// <summary>
        /// 商品特性
        /// </summary>
        [Display(Name = "商品特性")]
        CommodityCharacteristics = 27,

        /// <summary>
        /// 黑名单
        /// </summary>
        [Display(Name = "黑名单")]
        BlackList = 28
        #endregion
    }


    /// <summary>
    /// 模块类型,(自动生成的枚举值,于 2016年8月2日 9:38:41 创建，正常情况下请不要修改此文件，如果你知道你在做什么,你可以修改，防止重复生成时被覆盖)
    /// </summary>
    public enum FilterModuleEnum
    { 
        /// <summary>
        /// 订单
        /// </summary>
        [Display(Name = "订单")] // 订单
        Order = 0, 
        /// <summary>
        /// 物流
        /// </summary>
        [Display(Name = "物流")] // 物流
        Logistics = 1,
       
    }
}
