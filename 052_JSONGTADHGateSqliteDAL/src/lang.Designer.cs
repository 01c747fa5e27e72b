namespace JSON.GTA.DHGate.SqliteDAL
{
    /// <summary>
    /// 本程序集的文字资源（lang.resx）
    /// </summary>
    public class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.DHGate.SqliteDAL.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 包裹商品数据不完整
        /// </summary>
        public static string PackageProductDataIsIncomplete
        {
            get { return ResourceManager.GetString("PackageProductDataIsIncomplete", Culture); }
        }

        /// <summary>
        /// 没有可以合并的订单数据
        /// </summary>
        public static string OrderNoDataCaneMerged
        {
            get { return ResourceManager.GetString("OrderNoDataCaneMerged", Culture); }
        }

        /// <summary>
        /// 没有可以删除的数据
        /// </summary>
        public static string NoCanEraseData
        {
            get { return ResourceManager.GetString("NoCanEraseData", Culture); }
        }
    }
}
