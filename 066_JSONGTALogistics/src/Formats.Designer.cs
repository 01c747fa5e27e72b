namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 本程序集的格式字符串（Formats.resx）
    /// </summary>
    public class Formats
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Formats", typeof(Formats).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// {0}物流方式对应{1}物流方式
        /// </summary>
        public static string LogisticsWayMappingTitle
        {
            get { return ResourceManager.GetString("LogisticsWayMappingTitle", Culture); }
        }

        /// <summary>
        /// 找不到国家({0})
        /// </summary>
        public static string NotFoundCountry
        {
            get { return ResourceManager.GetString("NotFoundCountry", Culture); }
        }

        /// <summary>
        /// {0}不能为空
        /// </summary>
        public static string NotNull
        {
            get { return ResourceManager.GetString("NotNull", Culture); }
        }

        /// <summary>
        /// {0}必须大于0
        /// </summary>
        public static string GreaterThanZero
        {
            get { return ResourceManager.GetString("GreaterThanZero", Culture); }
        }

        /// <summary>
        /// 选中的订单中没有可用 {0} 打印面单的订单
        /// </summary>
        public static string NotUsableOrderForPrintLabels
        {
            get { return ResourceManager.GetString("NotUsableOrderForPrintLabels", Culture); }
        }
    }
}
