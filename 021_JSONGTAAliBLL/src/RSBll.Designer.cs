namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 本程序集的文字（RSBll.resx）
    /// </summary>
    public partial class RSBll
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ali.BLL.RSBll", typeof(RSBll).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 正在下载 {0} 的订单：成功 {1} 个，失败 {2} 个
        /// </summary>
        public static string DownloadOrdersProgress
        {
            get { return ResourceManager.GetString("DownloadOrdersProgress", Culture); }
        }

        /// <summary>
        /// 正在下载 {0} 的订单：成功 {1} 个，失败 {2} 个，同步 {3} 个{4}
        /// </summary>
        public static string DownloadOrdersProgressForOther
        {
            get { return ResourceManager.GetString("DownloadOrdersProgressForOther", Culture); }
        }

        /// <summary>
        /// {0} 的订单下载完成：成功 {1} 个，失败 {2} 个，同步 {3} 个{4}
        /// </summary>
        public static string DownloadOrdersCompleted
        {
            get { return ResourceManager.GetString("DownloadOrdersCompleted", Culture); }
        }

        /// <summary>
        /// 订单 {0} 当前状态不能声明发货：{1}
        /// </summary>
        public static string TheStateCannotSellShipment
        {
            get { return ResourceManager.GetString("TheStateCannotSellShipment", Culture); }
        }

        /// <summary>
        /// 订单未付款
        /// </summary>
        public static string OrderNotPay
        {
            get { return ResourceManager.GetString("OrderNotPay", Culture); }
        }

        /// <summary>
        /// 订单资金未到账
        /// </summary>
        public static string OrderFundNotInto
        {
            get { return ResourceManager.GetString("OrderFundNotInto", Culture); }
        }

        /// <summary>
        /// 同步国家列表
        /// </summary>
        public static string SyncCountries
        {
            get { return ResourceManager.GetString("SyncCountries", Culture); }
        }
    }
}
