namespace JSON.GTA.DHGate.BLL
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.DHGate.BLL.Formats", typeof(Formats).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 有 {0} 个订单下载失败：{1}
        /// </summary>
        public static string DownloadOrderErrorMessage
        {
            get { return ResourceManager.GetString("DownloadOrderErrorMessage", Culture); }
        }

        /// <summary>
        /// 至少选择 {0} 项。
        /// </summary>
        public static string LeastSelectNItems
        {
            get { return ResourceManager.GetString("LeastSelectNItems", Culture); }
        }

        /// <summary>
        /// 合单 {0} 中不存在包裹 {1}。
        /// </summary>
        public static string PackageNotExistInvoiceMessage
        {
            get { return ResourceManager.GetString("PackageNotExistInvoiceMessage", Culture); }
        }

        /// <summary>
        /// 合单 {0} 中不存在商品 {1}。
        /// </summary>
        public static string ProductNotExistInvoiceMessage
        {
            get { return ResourceManager.GetString("ProductNotExistInvoiceMessage", Culture); }
        }

        /// <summary>
        /// （{0:F0}%）……
        /// </summary>
        public static string Progress
        {
            get { return ResourceManager.GetString("Progress", Culture); }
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
