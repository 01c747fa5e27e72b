namespace JSON.GTA.Logistics.Properties
{
    /// <summary>
    /// 本程序集的文字资源（Properties/Resources.resx）
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// {0}不支持打印标签
        /// </summary>
        internal static string NotSupplyPrint
        {
            get { return ResourceManager.GetString("NotSupplyPrint", Culture); }
        }

        /// <summary>
        /// {0}不支持获取物流信息
        /// </summary>
        internal static string NotSupplyQuery
        {
            get { return ResourceManager.GetString("NotSupplyQuery", Culture); }
        }
    }
}
