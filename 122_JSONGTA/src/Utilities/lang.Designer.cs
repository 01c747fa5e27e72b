namespace JSON.GTA.Utilities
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Utilities.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 正在导出Excel，请稍候……
        /// </summary>
        public static string ExportExcelLoad
        {
            get { return ResourceManager.GetString("ExportExcelLoad", Culture); }
        }

        /// <summary>
        /// 找不到资源：类型 {0} 中没有名为 {1} 的资源
        /// </summary>
        public static string ResourceNotFoundMessageFormat
        {
            get { return ResourceManager.GetString("ResourceNotFoundMessageFormat", Culture); }
        }

        /// <summary>
        /// 请先选择要操作的项。
        /// </summary>
        public static string NoSelectItemsMessage
        {
            get { return ResourceManager.GetString("NoSelectItemsMessage", Culture); }
        }
    }
}
