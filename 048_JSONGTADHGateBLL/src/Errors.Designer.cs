namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 本程序集的文字资源（Errors.resx）
    /// </summary>
    public class Errors
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.DHGate.BLL.Errors", typeof(Errors).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 不能选择包裹中的全部商品。
        /// </summary>
        public static string CannotSelectAllProducts
        {
            get { return ResourceManager.GetString("CannotSelectAllProducts", Culture); }
        }

        /// <summary>
        /// 一个合单最多拆分为99个包裹。
        /// </summary>
        public static string MostSplitInto99Packages
        {
            get { return ResourceManager.GetString("MostSplitInto99Packages", Culture); }
        }

        /// <summary>
        /// 没有选择任何商品。
        /// </summary>
        public static string NotSelectAnyProducts
        {
            get { return ResourceManager.GetString("NotSelectAnyProducts", Culture); }
        }
    }
}
