namespace JSON.GTA.Logistics.ChinaPostInformation.Properties
{
    /// <summary>
    /// 本程序集的字符串资源（Resources.resx）
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.ChinaPostInformation.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 追加
        /// </summary>
        internal static string AddTitle
        {
            get { return ResourceManager.GetString("AddTitle", Culture); }
        }

        /// <summary>
        /// 大客户号不能为空
        /// </summary>
        internal static string BigCusstomNotNull
        {
            get { return ResourceManager.GetString("BigCusstomNotNull", Culture); }
        }

        /// <summary>
        /// 确认要移除当前海关申报信息？
        /// </summary>
        internal static string ConfirmTheRemovalTheCurrentCustomsProducts
        {
            get { return ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", Culture); }
        }

        /// <summary>
        /// 设置中文报关名
        /// </summary>
        internal static string DeclareCnNameSetAsTitle
        {
            get { return ResourceManager.GetString("DeclareCnNameSetAsTitle", Culture); }
        }

        /// <summary>
        /// 设置英文报关名
        /// </summary>
        internal static string DeclareEnNameSetAsTitle
        {
            get { return ResourceManager.GetString("DeclareEnNameSetAsTitle", Culture); }
        }

        /// <summary>
        /// 申报件数：{0}
        /// </summary>
        internal static string DeclarePiecesTitleFormat
        {
            get { return ResourceManager.GetString("DeclarePiecesTitleFormat", Culture); }
        }

        /// <summary>
        /// 申报单价：{0}
        /// </summary>
        internal static string DeclarePriceTitleFormat
        {
            get { return ResourceManager.GetString("DeclarePriceTitleFormat", Culture); }
        }

        /// <summary>
        /// 申报重量：{0}
        /// </summary>
        internal static string DeclareWeightTitleFormat
        {
            get { return ResourceManager.GetString("DeclareWeightTitleFormat", Culture); }
        }

        /// <summary>
        /// 除以
        /// </summary>
        internal static string DivideTitle
        {
            get { return ResourceManager.GetString("DivideTitle", Culture); }
        }

        /// <summary>
        /// 必须大于0
        /// </summary>
        internal static string GreaterThanZero
        {
            get { return ResourceManager.GetString("GreaterThanZero", Culture); }
        }

        /// <summary>
        /// 设置保险费
        /// </summary>
        internal static string InsuranceValueValueAsTitle
        {
            get { return ResourceManager.GetString("InsuranceValueValueAsTitle", Culture); }
        }

        /// <summary>
        /// 设置保价金额
        /// </summary>
        internal static string InsureValueAsTitle
        {
            get { return ResourceManager.GetString("InsureValueAsTitle", Culture); }
        }

        /// <summary>
        /// 乘以
        /// </summary>
        internal static string MultiplyTitle
        {
            get { return ResourceManager.GetString("MultiplyTitle", Culture); }
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        internal static string NotNull
        {
            get { return ResourceManager.GetString("NotNull", Culture); }
        }

        /// <summary>
        /// 订单号不能为空
        /// </summary>
        internal static string OrderID
        {
            get { return ResourceManager.GetString("OrderID", Culture); }
        }

        /// <summary>
        /// 长度超出限制
        /// </summary>
        internal static string OverLength
        {
            get { return ResourceManager.GetString("OverLength", Culture); }
        }

        /// <summary>
        /// 原产地不能为空
        /// </summary>
        internal static string ProducingAreaNouNull
        {
            get { return ResourceManager.GetString("ProducingAreaNouNull", Culture); }
        }

        /// <summary>
        /// 设置原产地
        /// </summary>
        internal static string ProducingAreaSetAsTitle
        {
            get { return ResourceManager.GetString("ProducingAreaSetAsTitle", Culture); }
        }

        /// <summary>
        /// 产品列表中最少包含一个产品申报信息
        /// </summary>
        internal static string ProductContainsAtLeastOneCustoms
        {
            get { return ResourceManager.GetString("ProductContainsAtLeastOneCustoms", Culture); }
        }

        /// <summary>
        /// 中文品名不能为空
        /// </summary>
        internal static string ProductNameCnNotNull
        {
            get { return ResourceManager.GetString("ProductNameCnNotNull", Culture); }
        }

        /// <summary>
        /// 英文品名不能为空
        /// </summary>
        internal static string ProductNameEnNotNull
        {
            get { return ResourceManager.GetString("ProductNameEnNotNull", Culture); }
        }

        /// <summary>
        /// 收件人城市不能为空
        /// </summary>
        internal static string RCityNotNull
        {
            get { return ResourceManager.GetString("RCityNotNull", Culture); }
        }

        /// <summary>
        /// 收件人国家不能为空
        /// </summary>
        internal static string RCoutryNotNull
        {
            get { return ResourceManager.GetString("RCoutryNotNull", Culture); }
        }

        /// <summary>
        /// 替换为
        /// </summary>
        internal static string ReplaceTitle
        {
            get { return ResourceManager.GetString("ReplaceTitle", Culture); }
        }

        /// <summary>
        /// 保存标签
        /// </summary>
        internal static string SaveLabelsTitle
        {
            get { return ResourceManager.GetString("SaveLabelsTitle", Culture); }
        }

        /// <summary>
        /// 减去
        /// </summary>
        internal static string SubtractTitle
        {
            get { return ResourceManager.GetString("SubtractTitle", Culture); }
        }

        /// <summary>
        /// 密钥不能为空
        /// </summary>
        internal static string UserTokenNotNull
        {
            get { return ResourceManager.GetString("UserTokenNotNull", Culture); }
        }

        /// <summary>
        /// 数量必须大于0
        /// </summary>
        internal static string ValueNotNull
        {
            get { return ResourceManager.GetString("ValueNotNull", Culture); }
        }

        /// <summary>
        /// 不能含有特殊字符(&amp;)
        /// </summary>
        internal static string VerifySpecial
        {
            get { return ResourceManager.GetString("VerifySpecial", Culture); }
        }

        /// <summary>
        /// 设置内件代码
        /// </summary>
        internal static string WHouseAsTitle
        {
            get { return ResourceManager.GetString("WHouseAsTitle", Culture); }
        }

        /// <summary>
        /// 发件人信息配置不正确：
        /// </summary>
        internal static string WarehouseOrderSenderInvalidIsConfig
        {
            get { return ResourceManager.GetString("WarehouseOrderSenderInvalidIsConfig", Culture); }
        }

        /// <summary>
        /// 设置重量
        /// </summary>
        internal static string WeightSetAsTitle
        {
            get { return ResourceManager.GetString("WeightSetAsTitle", Culture); }
        }
    }
}
