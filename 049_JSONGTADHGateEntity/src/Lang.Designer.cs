namespace JSON.GTA.DHGate.Entity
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.DHGate.Entity.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 商品不属于该订单
        /// </summary>
        public static string ProductDoesNotBelongToOrder
        {
            get { return ResourceManager.GetString("ProductDoesNotBelongToOrder", Culture); }
        }
    }
}
