namespace JSON.GTA.Ebay.BLL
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
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.BLL.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }
        /// <summary>
        /// 正在删除订单……{0:0.00}%
        /// </summary>
        public static string DeletingOrdersFromat
        {
            get { return ResourceManager.GetString("DeletingOrdersFromat", Culture); }
        }

        /// <summary>
        /// 正在标记选中的订单……
        /// </summary>
        public static string DoMarkTheSelectedOrders
        {
            get { return ResourceManager.GetString("DoMarkTheSelectedOrders", Culture); }
        }

        /// <summary>
        /// 结束时间必须大于开始时间
        /// </summary>
        public static string EndTimeMustBeGreaterThanStartTime
        {
            get { return ResourceManager.GetString("EndTimeMustBeGreaterThanStartTime", Culture); }
        }

        /// <summary>
        /// 正在导出数据，请稍候……
        /// </summary>
        public static string ExportingDataMessage
        {
            get { return ResourceManager.GetString("ExportingDataMessage", Culture); }
        }

        /// <summary>
        /// 正在初始化……
        /// </summary>
        public static string InitializingMessage
        {
            get { return ResourceManager.GetString("InitializingMessage", Culture); }
        }

        /// <summary>
        /// 正在合并订单……
        /// </summary>
        public static string MergingOrders
        {
            get { return ResourceManager.GetString("MergingOrders", Culture); }
        }

        /// <summary>
        /// 只有合并过的订单才能拆分
        /// </summary>
        public static string OnlyMergedToSplitOrders
        {
            get { return ResourceManager.GetString("OnlyMergedToSplitOrders", Culture); }
        }

        /// <summary>
        /// 至少选择两个订单才能合并
        /// </summary>
        public static string OnlyTwoMoreOrdersToMerge
        {
            get { return ResourceManager.GetString("OnlyTwoMoreOrdersToMerge", Culture); }
        }

        /// <summary>
        /// 全部订单
        /// </summary>
        public static string OrderCategoryForAllTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForAllTitle", Culture); }
        }

        /// <summary>
        /// 异常订单
        /// </summary>
        public static string OrderCategoryForExceptionTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForExceptionTitle", Culture); }
        }

        /// <summary>
        /// 已完成
        /// </summary>
        public static string OrderCategoryForFinishTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForFinishTitle", Culture); }
        }

        /// <summary>
        /// 其它订单
        /// </summary>
        public static string OrderCategoryForNoneTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForNoneTitle", Culture); }
        }

        /// <summary>
        /// 待确认
        /// </summary>
        public static string OrderCategoryForNotConfirmTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForNotConfirmTitle", Culture); }
        }

        /// <summary>
        /// 未付款
        /// </summary>
        public static string OrderCategoryForNotPaymentTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForNotPaymentTitle", Culture); }
        }

        /// <summary>
        /// 打包发货
        /// </summary>
        public static string OrderCategoryForPackDeliveryTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForPackDeliveryTitle", Culture); }
        }

        /// <summary>
        /// 已发货
        /// </summary>
        public static string OrderCategoryForSendOffTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForSendOffTitle", Culture); }
        }

        /// <summary>
        /// 等待发货
        /// </summary>
        public static string OrderCategoryForWaitSendTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForWaitSendTitle", Culture); }
        }

        /// <summary>
        /// 只能合并同一收件人的订单
        /// </summary>
        public static string OrdersCanOnlyMergeTheSameRecipient
        {
            get { return ResourceManager.GetString("OrdersCanOnlyMergeTheSameRecipient", Culture); }
        }

        /// <summary>
        /// 正在提交……{0:0.00}%
        /// </summary>
        public static string Submitted
        {
            get { return ResourceManager.GetString("Submitted", Culture); }
        }

        /// <summary>
        /// 正在更新运输方式列表……
        /// </summary>
        public static string UpdatingShippingTypeList
        {
            get { return ResourceManager.GetString("UpdatingShippingTypeList", Culture); }
        }

        /// <summary>
        /// 上传物流信息成功
        /// </summary>
        public static string UploadPackageSuccess
        {
            get { return ResourceManager.GetString("UploadPackageSuccess", Culture); }
        }

        /// <summary>
        /// 服务器未返回数据，请稍后重试。
        /// </summary>
        public static string ApiUnknownExceptionMessage
        {
            get { return ResourceManager.GetString("ApiUnknownExceptionMessage", Culture); }
        }

        /// <summary>
        /// 找不到列：{0}
        /// </summary>
        public static string NotFoundTheColumn
        {
            get { return ResourceManager.GetString("NotFoundTheColumn", Culture); }
        }

        /// <summary>
        /// 正在删除，请稍候……
        /// </summary>
        public static string WaitDeleteMessage
        {
            get { return ResourceManager.GetString("WaitDeleteMessage", Culture); }
        }

        /// <summary>
        /// 已保存为“{0}”
        /// </summary>
        public static string SuccessSaved
        {
            get { return ResourceManager.GetString("SuccessSaved", Culture); }
        }

        /// <summary>
        /// 正在加载数据，请稍候……
        /// </summary>
        public static string LoadingDatasMessage
        {
            get { return ResourceManager.GetString("LoadingDatasMessage", Culture); }
        }

        /// <summary>
        /// 正在加载分类……
        /// </summary>
        public static string CategoryNotLoadNodeValue
        {
            get { return ResourceManager.GetString("CategoryNotLoadNodeValue", Culture); }
        }

        /// <summary>
        /// 店铺“{0}”的“{1}”初始化失败：{2}
        /// </summary>
        public static string InitializingFailedMessageFormat
        {
            get { return ResourceManager.GetString("InitializingFailedMessageFormat", Culture); }
        }

        /// <summary>
        /// 是否忽略已合并的订单？
        /// </summary>
        public static string WhetherToIgnoreMergedOrders
        {
            get { return ResourceManager.GetString("WhetherToIgnoreMergedOrders", Culture); }
        }

        /// <summary>
        /// 请先选择订单
        /// </summary>
        public static string NotSelectedToOrder
        {
            get { return ResourceManager.GetString("NotSelectedToOrder", Culture); }
        }
    }
}
