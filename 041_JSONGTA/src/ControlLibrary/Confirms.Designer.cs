namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 本程序集的文字资源（Confirms.resx）
    /// </summary>
    public class Confirms
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.ControlLibrary.Confirms", typeof(Confirms).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 确定要清除授权吗？
        /// </summary>
        public static string ClearAuthorization
        {
            get { return ResourceManager.GetString("ClearAuthorization", Culture); }
        }

        /// <summary>
        /// 确定要清除所选项的跟踪号吗？
        /// </summary>
        public static string ClearTrackingNumberBySelectedItems
        {
            get { return ResourceManager.GetString("ClearTrackingNumberBySelectedItems", Culture); }
        }

        /// <summary>
        /// 确定要关闭窗口吗？未提交的数据将丢失。
        /// </summary>
        public static string CloseWindow
        {
            get { return ResourceManager.GetString("CloseWindow", Culture); }
        }

        /// <summary>
        /// 确定要继续该任务吗？
        /// </summary>
        public static string ContinueTaskMessage
        {
            get { return ResourceManager.GetString("ContinueTaskMessage", Culture); }
        }

        /// <summary>
        /// 确定要删除账号“{0}”下所有{2}的{1}吗？
        /// </summary>
        public static string DeleteAllLogisticsNumber
        {
            get { return ResourceManager.GetString("DeleteAllLogisticsNumber", Culture); }
        }

        /// <summary>
        /// 确定要删除该项吗？
        /// </summary>
        public static string DeleteItem
        {
            get { return ResourceManager.GetString("DeleteItem", Culture); }
        }

        /// <summary>
        /// 确定要删除选中的{0}个单号吗？
        /// </summary>
        public static string DeleteSelectedLogisticsNumber
        {
            get { return ResourceManager.GetString("DeleteSelectedLogisticsNumber", Culture); }
        }

        /// <summary>
        /// 确定要删除选中的{0}个订单吗？
        /// </summary>
        public static string DeleteSelectedOrdersFormat
        {
            get { return ResourceManager.GetString("DeleteSelectedOrdersFormat", Culture); }
        }

        /// <summary>
        /// 确定要删除运输方式“{0}”吗？
        /// </summary>
        public static string DeleteSelectedShippingFormat
        {
            get { return ResourceManager.GetString("DeleteSelectedShippingFormat", Culture); }
        }

        /// <summary>
        /// 确定要删除该任务吗？
        /// </summary>
        public static string DeleteTaskMessage
        {
            get { return ResourceManager.GetString("DeleteTaskMessage", Culture); }
        }

        /// <summary>
        /// 确定要对选中的订单发货吗？
        /// </summary>
        public static string DeliverySelect
        {
            get { return ResourceManager.GetString("DeliverySelect", Culture); }
        }

        /// <summary>
        /// 同步店铺产品：是否覆盖本地的修改？
        /// </summary>
        public static string DownloadProduct
        {
            get { return ResourceManager.GetString("DownloadProduct", Culture); }
        }

        /// <summary>
        /// 下载“{0}”的产品：是否覆盖本地的修改？
        /// </summary>
        public static string DownloadAssignGroupProduct
        {
            get { return ResourceManager.GetString("DownloadAssignGroupProduct", Culture); }
        }

        /// <summary>
        /// 下载“{0}”的产品：是否覆盖本地的修改？
        /// </summary>
        public static string DownloadAssignStatusProduct
        {
            get { return ResourceManager.GetString("DownloadAssignStatusProduct", Culture); }
        }

        /// <summary>
        /// 确定要重新下载运输方式吗？
        /// </summary>
        public static string DownLoadShippingDetails
        {
            get { return ResourceManager.GetString("DownLoadShippingDetails", Culture); }
        }

        /// <summary>
        /// 确定要编辑选中的{0}项吗？
        /// </summary>
        public static string EditorSelectFormat
        {
            get { return ResourceManager.GetString("EditorSelectFormat", Culture); }
        }

        /// <summary>
        /// 确定要放弃当前操作吗？
        /// </summary>
        public static string GiveUpTheOperation
        {
            get { return ResourceManager.GetString("GiveUpTheOperation", Culture); }
        }

        /// <summary>
        /// 是否覆盖本地的修改？
        /// </summary>
        public static string IsCoverLocal
        {
            get { return ResourceManager.GetString("IsCoverLocal", Culture); }
        }

        /// <summary>
        /// 选中的订单中有已合并的订单，是否忽略已合并的订单？
        /// </summary>
        public static string IsIgnoreAlreadyMerged
        {
            get { return ResourceManager.GetString("IsIgnoreAlreadyMerged", Culture); }
        }

        /// <summary>
        /// 确定要将选中的买家留言标记为已读吗？
        /// </summary>
        public static string MarkReadSelectForBurerMsg
        {
            get { return ResourceManager.GetString("MarkReadSelectForBurerMsg", Culture); }
        }

        /// <summary>
        /// 确定要将选中的订单留言标记为已读吗？
        /// </summary>
        public static string MarkReadSelectForOrderMsg
        {
            get { return ResourceManager.GetString("MarkReadSelectForOrderMsg", Culture); }
        }

        /// <summary>
        /// 确定要合并选中的包裹吗？
        /// </summary>
        public static string MergerSelectedPackages
        {
            get { return ResourceManager.GetString("MergerSelectedPackages", Culture); }
        }

        /// <summary>
        /// 当前项已修改，是否放弃修改？
        /// </summary>
        public static string ModifyItem
        {
            get { return ResourceManager.GetString("ModifyItem", Culture); }
        }

        /// <summary>
        /// 确定要将选中的{0}个订单移到“{1}”吗？
        /// </summary>
        public static string MoveTheSelectedOrders
        {
            get { return ResourceManager.GetString("MoveTheSelectedOrders", Culture); }
        }

        /// <summary>
        /// 确定要将选中的{0}项移到“{1}”吗？
        /// </summary>
        public static string MoveToSelectItemsFormat
        {
            get { return ResourceManager.GetString("MoveToSelectItemsFormat", Culture); }
        }

        /// <summary>
        /// 确定要暂停该任务吗？
        /// </summary>
        public static string PauseTaskMessage
        {
            get { return ResourceManager.GetString("PauseTaskMessage", Culture); }
        }

        /// <summary>
        /// 确定要执行该操作吗？
        /// </summary>
        public static string PerformTheOperation
        {
            get { return ResourceManager.GetString("PerformTheOperation", Culture); }
        }

        /// <summary>
        /// 确定要移除当前项吗？
        /// </summary>
        public static string RemoveCurrentItem
        {
            get { return ResourceManager.GetString("RemoveCurrentItem", Culture); }
        }

        /// <summary>
        /// 确定要移除已录入的项吗？
        /// </summary>
        public static string RemoveInputted
        {
            get { return ResourceManager.GetString("RemoveInputted", Culture); }
        }

        /// <summary>
        /// 确定要移除无效的项吗？
        /// </summary>
        public static string RemoveInvalidItem
        {
            get { return ResourceManager.GetString("RemoveInvalidItem", Culture); }
        }

        /// <summary>
        /// 确定要移除新建的包裹吗？
        /// </summary>
        public static string RemoveNewPackageMessage
        {
            get { return ResourceManager.GetString("RemoveNewPackageMessage", Culture); }
        }

        /// <summary>
        /// 确定要移除选中的{0}项吗？
        /// </summary>
        public static string RemoveSelectFormat
        {
            get { return ResourceManager.GetString("RemoveSelectFormat", Culture); }
        }

        /// <summary>
        /// 确定要移除已提交的项吗？
        /// </summary>
        public static string RemoveSubmitted
        {
            get { return ResourceManager.GetString("RemoveSubmitted", Culture); }
        }

        /// <summary>
        /// 确定要重置吗？
        /// </summary>
        public static string Reset
        {
            get { return ResourceManager.GetString("Reset", Culture); }
        }

        /// <summary>
        /// 确定要重置所有项吗？
        /// </summary>
        public static string ResetAllItems
        {
            get { return ResourceManager.GetString("ResetAllItems", Culture); }
        }

        /// <summary>
        /// 确定要重置当前项吗？
        /// </summary>
        public static string ResetCurrentItem
        {
            get { return ResourceManager.GetString("ResetCurrentItem", Culture); }
        }

        /// <summary>
        /// 当前项已修改，确定要重置吗？
        /// </summary>
        public static string ResetItem
        {
            get { return ResourceManager.GetString("ResetItem", Culture); }
        }

        /// <summary>
        /// 确定要重新开始该任务吗？
        /// </summary>
        public static string RestartTaskMessage
        {
            get { return ResourceManager.GetString("RestartTaskMessage", Culture); }
        }

        /// <summary>
        /// 确定要保存所有数据吗？
        /// </summary>
        public static string SaveDatas
        {
            get { return ResourceManager.GetString("SaveDatas", Culture); }
        }

        /// <summary>
        /// 确定要将所有SKU的库存设为{0}吗？
        /// </summary>
        public static string SetAllIpmSkuStock
        {
            get { return ResourceManager.GetString("SetAllIpmSkuStock", Culture); }
        }

        /// <summary>
        /// 确定要将所有SKU的价格设为{0}吗？
        /// </summary>
        public static string SetAllSkuPrice
        {
            get { return ResourceManager.GetString("SetAllSkuPrice", Culture); }
        }

        /// <summary>
        /// 确定要拆分选中的订单吗？
        /// </summary>
        public static string SplitSelectOrder
        {
            get { return ResourceManager.GetString("SplitSelectOrder", Culture); }
        }

        /// <summary>
        /// 确定要停止该任务吗？
        /// </summary>
        public static string StopTaskMessage
        {
            get { return ResourceManager.GetString("StopTaskMessage", Culture); }
        }

        /// <summary>
        /// 确定要提交所有项吗？
        /// </summary>
        public static string SubmitAllItems
        {
            get { return ResourceManager.GetString("SubmitAllItems", Culture); }
        }

        /// <summary>
        /// 确定要提交当前项吗？
        /// </summary>
        public static string SubmitCurrentItem
        {
            get { return ResourceManager.GetString("SubmitCurrentItem", Culture); }
        }

        /// <summary>
        /// 确定要提交选中的{0}项吗？
        /// </summary>
        public static string SubmitSelectFormat
        {
            get { return ResourceManager.GetString("SubmitSelectFormat", Culture); }
        }

        /// <summary>
        /// 当前项已修改，是否保存？
        /// </summary>
        public static string YesNoSaveCurrentModify
        {
            get { return ResourceManager.GetString("YesNoSaveCurrentModify", Culture); }
        }
    }
}
