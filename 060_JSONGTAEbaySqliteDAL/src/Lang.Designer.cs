namespace JSON.GTA.Ebay.SqliteDAL
{
    /// <summary>
    /// 本程序集的文字资源（Lang.resx）
    /// </summary>
    public class Lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.SqliteDAL.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }
        /// <summary>
        /// 包裹的商品数据不完整
        /// </summary>
        public static string PackageProductDataIsIncomplete
        {
            get { return ResourceManager.GetString("PackageProductDataIsIncomplete", Culture); }
        }

        /// <summary>
        /// 没有可合并的数据
        /// </summary>
        public static string NotMergeData
        {
            get { return ResourceManager.GetString("NotMergeData", Culture); }
        }

        /// <summary>
        /// 没有可删除的数据
        /// </summary>
        public static string NotDeleteData
        {
            get { return ResourceManager.GetString("NotDeleteData", Culture); }
        }
    }
}
