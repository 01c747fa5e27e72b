namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// 本程序集的文字资源（Formats.resx）
    /// </summary>
    public class Formats
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.BLL.Formats", typeof(Formats).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }
        /// <summary>
        /// {0}（无运单号）
        /// </summary>
        public static string EmptyTrackingNumber
        {
            get { return ResourceManager.GetString("EmptyTrackingNumber", Culture); }
        }

        /// <summary>
        /// 日期格式不正确，例如：{0:yyyy-MM-dd HH:mm:ss}
        /// </summary>
        public static string InvalidDateTimeFormat
        {
            get { return ResourceManager.GetString("InvalidDateTimeFormat", Culture); }
        }

        /// <summary>
        /// 至少选择{0}项
        /// </summary>
        public static string LeastSelectNItems
        {
            get { return ResourceManager.GetString("LeastSelectNItems", Culture); }
        }

        /// <summary>
        /// {0:0.00}%
        /// </summary>
        public static string Progress
        {
            get { return ResourceManager.GetString("Progress", Culture); }
        }

        /// <summary>
        /// 所选订单中没有可以用 {0} 打印面单的订单
        /// </summary>
        public static string NotUsableOrderForPrintLabels
        {
            get { return ResourceManager.GetString("NotUsableOrderForPrintLabels", Culture); }
        }

        /// <summary>
        /// 以下包裹的物流信息保存失败：{0}
        /// </summary>
        public static string UpdatePackagesFail
        {
            get { return ResourceManager.GetString("UpdatePackagesFail", Culture); }
        }

        /// <summary>
        /// 包裹 {0} 的{1}更新失败：{2}
        /// </summary>
        public static string UpdatedPackageFailedField
        {
            get { return ResourceManager.GetString("UpdatedPackageFailedField", Culture); }
        }
    }
}
