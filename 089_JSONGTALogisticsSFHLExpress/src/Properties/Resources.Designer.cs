namespace JSON.GTA.Logistics.SFHLExpress.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.SFHLExpress.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 客户编码不能为空
        /// </summary>
        internal static string UserCodeNotNull
        {
            get { return ResourceManager.GetString("UserCodeNotNull", Culture); }
        }

        /// <summary>
        /// 密钥不能为空
        /// </summary>
        internal static string UserTokenNotNull
        {
            get { return ResourceManager.GetString("UserTokenNotNull", Culture); }
        }
    }
}
