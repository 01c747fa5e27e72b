namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// 本程序集的错误提示（Errors.resx）
    /// </summary>
    public class Errors
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.API.Errors", typeof(Errors).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 商品 {0} 已经结束，不能再结束
        /// </summary>
        public static string ProductNoEnd
        {
            get { return ResourceManager.GetString("ProductNoEnd", Culture); }
        }
    }
}
