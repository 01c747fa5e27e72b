namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 实体校验提示的资源（WishLang.resx）
    /// </summary>
    internal static class WishLang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Wish.Entity.WishLang", typeof(WishLang).Assembly);
                return resourceMan;
            }
        }

        internal static string CountryNotNull { get { return ResourceManager.GetString("CountryNotNull"); } }
        internal static string DescriptionLength { get { return ResourceManager.GetString("DescriptionLength"); } }
        internal static string DescriptionNotNull { get { return ResourceManager.GetString("DescriptionNotNull"); } }
        internal static string MainImageNotNull { get { return ResourceManager.GetString("MainImageNotNull"); } }
        internal static string NameLength { get { return ResourceManager.GetString("NameLength"); } }
        internal static string NameNotNull { get { return ResourceManager.GetString("NameNotNull"); } }
        internal static string ShopNameLength { get { return ResourceManager.GetString("ShopNameLength"); } }
        internal static string ShopNameNotNull { get { return ResourceManager.GetString("ShopNameNotNull"); } }
        internal static string ShopNotNull { get { return ResourceManager.GetString("ShopNotNull"); } }
    }
}
