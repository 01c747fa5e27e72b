namespace JSON.GTA.Logistics.JH852ex.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.JH852ex.Properties.Resources", typeof(Resources).Assembly);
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
        /// 确认要移除当前海关申报信息？
        /// </summary>
        internal static string ConfirmTheRemovalTheCurrentCustomsProducts
        {
            get { return ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", Culture); }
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
        /// 申报总重量：{0}
        /// </summary>
        internal static string DeclareSumWeightTitleFormat
        {
            get { return ResourceManager.GetString("DeclareSumWeightTitleFormat", Culture); }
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
        /// 产品列表中最少包含一个产品申报信息
        /// </summary>
        internal static string ProductContainsAtLeastOneCustoms
        {
            get { return ResourceManager.GetString("ProductContainsAtLeastOneCustoms", Culture); }
        }

        /// <summary>
        /// 替换为
        /// </summary>
        internal static string ReplaceTitle
        {
            get { return ResourceManager.GetString("ReplaceTitle", Culture); }
        }

        /// <summary>
        /// 发件邮编不能为空
        /// </summary>
        internal static string SendPostCodeNotNull
        {
            get { return ResourceManager.GetString("SendPostCodeNotNull", Culture); }
        }

        /// <summary>
        /// 减去
        /// </summary>
        internal static string SubtractTitle
        {
            get { return ResourceManager.GetString("SubtractTitle", Culture); }
        }

        /// <summary>
        /// 用户Key不能为空
        /// </summary>
        internal static string UserKeyNotNull
        {
            get { return ResourceManager.GetString("UserKeyNotNull", Culture); }
        }

        /// <summary>
        /// 授权码不能为空
        /// </summary>
        internal static string UserTokenNotNull
        {
            get { return ResourceManager.GetString("UserTokenNotNull", Culture); }
        }

        /// <summary>
        /// 发件人信息配置不正确： {0} 是否现在配置？
        /// </summary>
        internal static string WarehouseOrderSenderInvalidIsConfig
        {
            get { return ResourceManager.GetString("WarehouseOrderSenderInvalidIsConfig", Culture); }
        }
    }
}
