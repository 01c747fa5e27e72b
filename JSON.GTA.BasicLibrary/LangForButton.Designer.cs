namespace JSON.GTA.BasicLibrary
{
    /// <summary>
    /// 按钮文字（LangForButton.resx）
    /// </summary>
    public class LangForButton
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.BasicLibrary.LangForButton", typeof(LangForButton).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 重试
        /// </summary>
        public static string Retry
        {
            get { return ResourceManager.GetString("Retry", Culture); }
        }

        /// <summary>
        /// 重建
        /// </summary>
        public static string Rebuild
        {
            get { return ResourceManager.GetString("Rebuild", Culture); }
        }

        /// <summary>
        /// 忽略
        /// </summary>
        public static string Ignore
        {
            get { return ResourceManager.GetString("Ignore", Culture); }
        }

        /// <summary>
        /// 购买
        /// </summary>
        public static string Buy
        {
            get { return ResourceManager.GetString("Buy", Culture); }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", Culture); }
        }
    }
}
