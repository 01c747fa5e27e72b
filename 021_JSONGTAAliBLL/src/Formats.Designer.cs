namespace JSON.GTA.Ali.BLL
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ali.BLL.Formats", typeof(Formats).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 正在更新物流信息({0:0.00}%)……
        /// </summary>
        public static string UpdateLogistics
        {
            get { return ResourceManager.GetString("UpdateLogistics", Culture); }
        }

        /// <summary>
        /// 日期格式不正确，例如：{0:yyyy-MM-dd HH:mm:ss}
        /// </summary>
        public static string InvalidDateTimeFormat
        {
            get { return ResourceManager.GetString("InvalidDateTimeFormat", Culture); }
        }

        /// <summary>
        /// 以下包裹保存失败：{0}
        /// </summary>
        public static string UpdatePackagesFail
        {
            get { return ResourceManager.GetString("UpdatePackagesFail", Culture); }
        }

        /// <summary>
        /// 正在刷新产品类目……
        /// </summary>
        public static string RefreshProductCategory
        {
            get { return ResourceManager.GetString("RefreshProductCategory", Culture); }
        }

        /// <summary>
        /// 正在处理({0:0.00}%)……（017 PublishProductForField 逐个处理产品时的进度）
        /// </summary>
        public static string OperatingSchedule
        {
            get { return ResourceManager.GetString("OperatingSchedule", Culture); }
        }

        /// <summary>
        /// 所选订单中没有可以用 {0} 打印面单的订单
        /// </summary>
        public static string NotUsableOrderForPrintLabels
        {
            get { return ResourceManager.GetString("NotUsableOrderForPrintLabels", Culture); }
        }
    }
}
