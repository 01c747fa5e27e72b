namespace JSON.GTA.Logistics.Alsator.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Alsator.Properties.Resources", typeof(Resources).Assembly);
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
        /// 当前仅支持俄罗斯订单
        /// </summary>
        internal static string OnlyRussianOrdersSupport
        {
            get { return ResourceManager.GetString("OnlyRussianOrdersSupport", Culture); }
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
        /// 授权码不能为空
        /// </summary>
        internal static string UserTokenNotNull
        {
            get { return ResourceManager.GetString("UserTokenNotNull", Culture); }
        }

        /// <summary>
        /// 发件人信息配置不正确：{0}，是否现在配置？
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
