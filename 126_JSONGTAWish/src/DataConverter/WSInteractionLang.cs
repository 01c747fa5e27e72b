/*
 * Exposes localized messages for importing products into a shop from an embedded resource table.
 * The resource manager is created on first access and then reused. Each property looks up its key
 * on every read with the current UI culture, because no culture is passed. Several of the strings
 * are templates with numbered placeholders.
 */
namespace JSON.GTA.Wish.DataConverter
{
    /// <summary>
    /// 店铺间产品转换（导入到Wish）的提示文字（WSInteractionLang.resx）
    /// </summary>
    public static class WSInteractionLang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Wish.DataConverter.WSInteractionLang", typeof(WSInteractionLang).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// 属性值不能为空
        /// </summary>
        public static string AttrValueEmpty { get { return ResourceManager.GetString("AttrValueEmpty"); } }

        /// <summary>
        /// 正在把产品从 {0} 导入到 {1}
        /// </summary>
        public static string ShopInteraction { get { return ResourceManager.GetString("ShopInteraction"); } }

        /// <summary>
        /// 正在导入：{0}（已导入 {1} 个，失败 {2} 个）
        /// </summary>
        public static string ShopInteractionProductName { get { return ResourceManager.GetString("ShopInteractionProductName"); } }

        /// <summary>
        /// 产品已从 {0} 导入到 {1}
        /// </summary>
        public static string ShopInteractionEnd { get { return ResourceManager.GetString("ShopInteractionEnd"); } }

        /// <summary>
        /// 导入完成：共 {0} 个，失败 {1} 个
        /// </summary>
        public static string ShopInteractionComplete { get { return ResourceManager.GetString("ShopInteractionComplete"); } }
    }
}
