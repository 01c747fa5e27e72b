namespace JSON.GTA.Logistics.Ecshipper.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Ecshipper.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 授权密钥不正确，是否重新输入？
        /// </summary>
        internal static string AccountInvalidRetry
        {
            get { return ResourceManager.GetString("AccountInvalidRetry", Culture); }
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        internal static string NotNull
        {
            get { return ResourceManager.GetString("NotNull", Culture); }
        }

        /// <summary>
        /// 请选择物流产品
        /// </summary>
        internal static string ShipWayNotNull
        {
            get { return ResourceManager.GetString("ShipWayNotNull", Culture); }
        }

        /// <summary>
        /// 跟踪号还没有生成，请稍后再更新
        /// </summary>
        internal static string TrackingNoNotYet
        {
            get { return ResourceManager.GetString("TrackingNoNotYet", Culture); }
        }

        /// <summary>
        /// 客户编码不能为空
        /// </summary>
        internal static string UserNotNull
        {
            get { return ResourceManager.GetString("UserNotNull", Culture); }
        }

        /// <summary>
        /// 授权密钥不能为空
        /// </summary>
        internal static string UserTokenNotNull
        {
            get { return ResourceManager.GetString("UserTokenNotNull", Culture); }
        }
    }
}
