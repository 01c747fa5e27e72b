namespace JSON.GTA.Logistics.Ralvivan.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Ralvivan.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 确认要移除当前海关申报信息？
        /// </summary>
        internal static string ConfirmTheRemovalTheCurrentCustomsProducts
        {
            get { return ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", Culture); }
        }

        /// <summary>
        /// 必须大于0
        /// </summary>
        internal static string GreaterThanZero
        {
            get { return ResourceManager.GetString("GreaterThanZero", Culture); }
        }

        /// <summary>
        /// 不能为空
        /// </summary>
        internal static string NotNull
        {
            get { return ResourceManager.GetString("NotNull", Culture); }
        }

        /// <summary>
        /// 产品列表中最少包含一个产品申报信息
        /// </summary>
        internal static string ProductContainsAtLeastOneCustoms
        {
            get { return ResourceManager.GetString("ProductContainsAtLeastOneCustoms", Culture); }
        }
    }
}
