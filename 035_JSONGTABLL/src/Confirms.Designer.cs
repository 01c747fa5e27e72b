namespace JSON.GTA.BLL
{
    /// <summary>
    /// 本程序集的文字资源（Confirms.resx）
    /// </summary>
    internal class Confirms
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.BLL.Confirms", typeof(Confirms).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 确定要删除该项吗？
        /// </summary>
        public static string DeleteItem
        {
            get { return ResourceManager.GetString("DeleteItem", Culture); }
        }

        /// <summary>
        /// 当前项已修改，是否放弃修改？
        /// </summary>
        public static string ModifyItem
        {
            get { return ResourceManager.GetString("ModifyItem", Culture); }
        }

        /// <summary>
        /// 当前项已修改，确定要重置吗？
        /// </summary>
        public static string ResetItem
        {
            get { return ResourceManager.GetString("ResetItem", Culture); }
        }
    }
}
