namespace JSON.GTA.Logistics.ChuKou1.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.ChuKou1.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 出口易账号的令牌无效，是否重新设置？
        /// </summary>
        internal static string AccountInvalidRetry
        {
            get { return ResourceManager.GetString("AccountInvalidRetry", Culture); }
        }

        /// <summary>
        /// 令牌和UserKey不能为空
        /// </summary>
        internal static string AccountNotNull
        {
            get { return ResourceManager.GetString("AccountNotNull", Culture); }
        }

        /// <summary>
        /// 请选择运输方式
        /// </summary>
        internal static string ExpressTypeNotNull
        {
            get { return ResourceManager.GetString("ExpressTypeNotNull", Culture); }
        }

        /// <summary>
        /// 必须大于0
        /// </summary>
        internal static string GreaterThanZero
        {
            get { return ResourceManager.GetString("GreaterThanZero", Culture); }
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        internal static string NotNull
        {
            get { return ResourceManager.GetString("NotNull", Culture); }
        }
    }
}
