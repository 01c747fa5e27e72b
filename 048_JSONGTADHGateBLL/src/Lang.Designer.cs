namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 本程序集的文字资源（Lang.resx）
    /// </summary>
    public class Lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.DHGate.BLL.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 服务器未返回数据，请稍后重试。
        /// </summary>
        public static string ApiUnknownExceptionMessage
        {
            get { return ResourceManager.GetString("ApiUnknownExceptionMessage", Culture); }
        }

        /// <summary>
        /// 正在自动填写物流单号（{0:F0}%）……
        /// </summary>
        public static string AutoFillLogisticsNumber
        {
            get { return ResourceManager.GetString("AutoFillLogisticsNumber", Culture); }
        }

        /// <summary>
        /// 正在删除订单（{0:F0}%）……
        /// </summary>
        public static string DeletingOrdersFromat
        {
            get { return ResourceManager.GetString("DeletingOrdersFromat", Culture); }
        }

        /// <summary>
        /// 发货完成。
        /// </summary>
        public static string DeliveryCompleted
        {
            get { return ResourceManager.GetString("DeliveryCompleted", Culture); }
        }

        /// <summary>
        /// 正在发货，请稍候……
        /// </summary>
        public static string DeliveryProgress
        {
            get { return ResourceManager.GetString("DeliveryProgress", Culture); }
        }

        /// <summary>
        /// 正在标记选中的订单（{0:F0}%）……
        /// </summary>
        public static string DoMarkTheSelectedOrders
        {
            get { return ResourceManager.GetString("DoMarkTheSelectedOrders", Culture); }
        }

        /// <summary>
        /// 正在下载订单（{0}）……
        /// </summary>
        public static string DownloadAllOrderProgress
        {
            get { return ResourceManager.GetString("DownloadAllOrderProgress", Culture); }
        }

        /// <summary>
        /// 正在导出数据，请稍候……
        /// </summary>
        public static string ExportingDataMessage
        {
            get { return ResourceManager.GetString("ExportingDataMessage", Culture); }
        }

        /// <summary>
        /// 物流单号导入完成。
        /// </summary>
        public static string ImportPostLogisticsNumbersCompleted
        {
            get { return ResourceManager.GetString("ImportPostLogisticsNumbersCompleted", Culture); }
        }

        /// <summary>
        /// 正在初始化，请稍候……
        /// </summary>
        public static string InitializingMessage
        {
            get { return ResourceManager.GetString("InitializingMessage", Culture); }
        }

        /// <summary>
        /// 正在合并订单
        /// </summary>
        public static string MergingOrders
        {
            get { return ResourceManager.GetString("MergingOrders", Culture); }
        }

        /// <summary>
        /// 正在移动选中的订单，请稍候……
        /// </summary>
        public static string MovingTheSelectedOrders
        {
            get { return ResourceManager.GetString("MovingTheSelectedOrders", Culture); }
        }

        /// <summary>
        /// 只有合并的订单才能拆分。
        /// </summary>
        public static string OnlyMergedToSplitOrders
        {
            get { return ResourceManager.GetString("OnlyMergedToSplitOrders", Culture); }
        }

        /// <summary>
        /// 至少选择两个订单才能合并。
        /// </summary>
        public static string OnlyTwoMoreOrdersToMerge
        {
            get { return ResourceManager.GetString("OnlyTwoMoreOrdersToMerge", Culture); }
        }

        /// <summary>
        /// 只有收货人相同的订单才能合并。
        /// </summary>
        public static string OrdersCanOnlyMergeTheSameRecipient
        {
            get { return ResourceManager.GetString("OrdersCanOnlyMergeTheSameRecipient", Culture); }
        }

        /// <summary>
        /// 正在拆分包裹，请稍候……
        /// </summary>
        public static string SplitPackage
        {
            get { return ResourceManager.GetString("SplitPackage", Culture); }
        }

        /// <summary>
        /// 正在更新国家列表……
        /// </summary>
        public static string UpdatingCountryList
        {
            get { return ResourceManager.GetString("UpdatingCountryList", Culture); }
        }

        /// <summary>
        /// 正在更新运输方式列表……
        /// </summary>
        public static string UpdatingShippingTypeList
        {
            get { return ResourceManager.GetString("UpdatingShippingTypeList", Culture); }
        }

        /// <summary>
        /// 正在更新计量单位列表……
        /// </summary>
        public static string UpdatingUnitList
        {
            get { return ResourceManager.GetString("UpdatingUnitList", Culture); }
        }
    }
}
