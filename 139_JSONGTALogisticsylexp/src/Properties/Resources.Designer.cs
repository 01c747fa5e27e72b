namespace JSON.GTA.Logistics.ylexp.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.ylexp.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 客户Id必须是数字
        /// </summary>
        internal static string ClientIdMustBeNumber
        {
            get { return ResourceManager.GetString("ClientIdMustBeNumber", Culture); }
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

        /// <summary>
        /// 长度超出限制
        /// </summary>
        internal static string Overlength
        {
            get { return ResourceManager.GetString("Overlength", Culture); }
        }
    }
}
