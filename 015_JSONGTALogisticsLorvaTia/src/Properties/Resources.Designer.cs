namespace JSON.GTA.Logistics.LorvaTia.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.LorvaTia.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 客户Id必须为数字
        /// </summary>
        internal static string ClientIdMustBeNumber
        {
            get { return ResourceManager.GetString("ClientIdMustBeNumber", Culture); }
        }

        /// <summary>
        /// 必须大于0
        /// </summary>
        internal static string GreaterThanZero
        {
            get { return ResourceManager.GetString("GreaterThanZero", Culture); }
        }

        /// <summary>
        /// 授权码不能为空
        /// </summary>
        internal static string KeyNotNull
        {
            get { return ResourceManager.GetString("KeyNotNull", Culture); }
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
