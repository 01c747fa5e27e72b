namespace JSON.GTA
{
    /// <summary>
    /// 程序共用的提示文字（Lang.resx）
    /// </summary>
    public class Lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 定时发布：产品管理页搜索树中定时发布的分区（017 ProductsManage 按它切换到定时任务列表）
        /// </summary>
        public static string TimerPush
        {
            get { return ResourceManager.GetString("TimerPush", Culture); }
        }

        /// <summary>
        /// 产品导入完成：产品导入任务结束时的消息（017 ProductsManage）
        /// </summary>
        public static string ProductPmsTaskOver
        {
            get { return ResourceManager.GetString("ProductPmsTaskOver", Culture); }
        }

        /// <summary>
        /// 正在加载产品详情……：加载产品详情时的进度消息（017 ProductsManage）
        /// </summary>
        public static string ProductDetailLoadingMessage
        {
            get { return ResourceManager.GetString("ProductDetailLoadingMessage", Culture); }
        }

        /// <summary>
        /// 请至少选择一个分组
        /// </summary>
        public static string MustSelectAGroup
        {
            get { return ResourceManager.GetString("MustSelectAGroup", Culture); }
        }

        /// <summary>
        /// 正在下载订单...
        /// </summary>
        public static string DownloadOrderMessage
        {
            get { return ResourceManager.GetString("DownloadOrderMessage", Culture); }
        }

        /// <summary>
        /// 正在自动合并订单...
        /// </summary>
        public static string AuotMergerOrderWaitMessage
        {
            get { return ResourceManager.GetString("AuotMergerOrderWaitMessage", Culture); }
        }

        /// <summary>
        /// 正在刷新线上物流方式，请稍后...
        /// </summary>
        public static string RefreshOnlineLogisticsMessage
        {
            get { return ResourceManager.GetString("RefreshOnlineLogisticsMessage", Culture); }
        }

        /// <summary>
        /// 请选择物流方式
        /// </summary>
        public static string ErrorMessageForShippingWayEmptyValue
        {
            get { return ResourceManager.GetString("ErrorMessageForShippingWayEmptyValue", Culture); }
        }

        /// <summary>
        /// 追踪网址格式不正确
        /// </summary>
        public static string ErrorUriMessage
        {
            get { return ResourceManager.GetString("ErrorUriMessage", Culture); }
        }

        /// <summary>
        /// 正在更新店铺 {0} 的订单提醒（{1}%）
        /// </summary>
        public static string UpdateOrderRemindProgress
        {
            get { return ResourceManager.GetString("UpdateOrderRemindProgress", Culture); }
        }

        /// <summary>
        /// 全部包裹已提交线上发货，是否关闭窗口？
        /// </summary>
        public static string AllSubmittedIsCloseWindowForOnlineDelivery
        {
            get { return ResourceManager.GetString("AllSubmittedIsCloseWindowForOnlineDelivery", Culture); }
        }

        /// <summary>
        /// 是否从列表中移除已提交成功的包裹？
        /// </summary>
        public static string IsRemoveSubmittedForOnlineDelivery
        {
            get { return ResourceManager.GetString("IsRemoveSubmittedForOnlineDelivery", Culture); }
        }

        /// <summary>
        /// 正在生成速卖通线上发货数据（{0:0}%）...
        /// </summary>
        public static string AliWarehouseOrderBuildingDatas
        {
            get { return ResourceManager.GetString("AliWarehouseOrderBuildingDatas", Culture); }
        }

        /// <summary>
        /// 只能输入英文字符
        /// </summary>
        public static string OnlyEnglishCharactersMessage
        {
            get { return ResourceManager.GetString("OnlyEnglishCharactersMessage", Culture); }
        }

        /// <summary>
        /// 货源
        /// </summary>
        public static string ProductSourceTitle
        {
            get { return ResourceManager.GetString("ProductSourceTitle", Culture); }
        }

        /// <summary>
        /// 确定
        /// </summary>
        public static string OK
        {
            get { return ResourceManager.GetString("OK", Culture); }
        }

        /// <summary>
        /// 没有找到该产品的货源
        /// </summary>
        public static string NotFindProductSourceMessage
        {
            get { return ResourceManager.GetString("NotFindProductSourceMessage", Culture); }
        }

        /// <summary>
        /// 所有订单
        /// </summary>
        public static string TrackCategoryKeyAll
        {
            get { return ResourceManager.GetString("TrackCategoryKeyAll", Culture); }
        }

        /// <summary>
        /// 37天未到达
        /// </summary>
        public static string TrackCategoryKeyNondeliveryFor37
        {
            get { return ResourceManager.GetString("TrackCategoryKeyNondeliveryFor37", Culture); }
        }

        /// <summary>
        /// 未查询到
        /// </summary>
        public static string TrackCategoryKeyNotQuery
        {
            get { return ResourceManager.GetString("TrackCategoryKeyNotQuery", Culture); }
        }

        /// <summary>
        /// 5天未查询到
        /// </summary>
        public static string TrackCategoryKeyNotQueryFor5
        {
            get { return ResourceManager.GetString("TrackCategoryKeyNotQueryFor5", Culture); }
        }

        /// <summary>
        /// 运输中
        /// </summary>
        public static string TrackCategoryKeyTransit
        {
            get { return ResourceManager.GetString("TrackCategoryKeyTransit", Culture); }
        }

        /// <summary>
        /// 即将过期且未到达
        /// </summary>
        public static string TrackCategoryKeyNondeliveryForWillExpireSoon
        {
            get { return ResourceManager.GetString("TrackCategoryKeyNondeliveryForWillExpireSoon", Culture); }
        }

        /// <summary>
        /// 已签收
        /// </summary>
        public static string TrackCategoryKeyDelivered
        {
            get { return ResourceManager.GetString("TrackCategoryKeyDelivered", Culture); }
        }

        /// <summary>
        /// 等待查询
        /// </summary>
        public static string TrackCategoryKeyWaitQuery
        {
            get { return ResourceManager.GetString("TrackCategoryKeyWaitQuery", Culture); }
        }

        /// <summary>
        /// 数据已修改，是否保存？
        /// </summary>
        public static string WhetherToSaveTheDatas
        {
            get { return ResourceManager.GetString("WhetherToSaveTheDatas", Culture); }
        }

        /// <summary>
        /// 正在保存订单的物流信息...{0:0}%
        /// </summary>
        public static string AliUpdateOrderShippingInfoProcess
        {
            get { return ResourceManager.GetString("AliUpdateOrderShippingInfoProcess", Culture); }
        }

        /// <summary>
        /// 将清除店铺的授权信息，清除后需要重新授权。
        /// </summary>
        public static string ClearTokenInfo
        {
            get { return ResourceManager.GetString("ClearTokenInfo", Culture); }
        }

        /// <summary>
        /// 授权信息已清除。
        /// </summary>
        public static string ClearTokenSuccess
        {
            get { return ResourceManager.GetString("ClearTokenSuccess", Culture); }
        }

        /// <summary>
        /// 国家“{0}”匹配到 {1} 个结果，是否继续？
        /// </summary>
        public static string CountryMatchingResults
        {
            get { return ResourceManager.GetString("CountryMatchingResults", Culture); }
        }

        /// <summary>
        /// 申报设置
        /// </summary>
        public static string DeclareSetterHeder
        {
            get { return ResourceManager.GetString("DeclareSetterHeder", Culture); }
        }

        /// <summary>
        /// 申报设置已修改，请重新打开窗口。
        /// </summary>
        public static string DeclareSetterModifiedReopenWindow
        {
            get { return ResourceManager.GetString("DeclareSetterModifiedReopenWindow", Culture); }
        }

        /// <summary>
        /// 下载打印模板失败。
        /// </summary>
        public static string DownloadPrintTemplateFail
        {
            get { return ResourceManager.GetString("DownloadPrintTemplateFail", Culture); }
        }

        /// <summary>
        /// 正在初始化，请稍候……
        /// </summary>
        public static string InitializingMessage
        {
            get { return ResourceManager.GetString("InitializingMessage", Culture); }
        }

        /// <summary>
        /// 正在加载数据，请稍候……
        /// </summary>
        public static string LoadingDatasMessage
        {
            get { return ResourceManager.GetString("LoadingDatasMessage", Culture); }
        }

        /// <summary>
        /// 正在加载……（017 LoadingSearchItem：搜索树中正在加载的占位节点）
        /// </summary>
        public static string LoadingSearchItemTag
        {
            get { return ResourceManager.GetString("LoadingSearchItemTag", Culture); }
        }

        /// <summary>
        /// 登录失败。
        /// </summary>
        public static string LoginFailMessage
        {
            get { return ResourceManager.GetString("LoginFailMessage", Culture); }
        }

        /// <summary>
        /// 未分组
        /// </summary>
        public static string NoGroup
        {
            get { return ResourceManager.GetString("NoGroup", Culture); }
        }

        /// <summary>
        /// 请先选择要操作的项。
        /// </summary>
        public static string NoSelectOption
        {
            get { return ResourceManager.GetString("NoSelectOption", Culture); }
        }

        /// <summary>
        /// 已使用的运单号不能删除。
        /// </summary>
        public static string NotDeleteUsedLogisticsNumber
        {
            get { return ResourceManager.GetString("NotDeleteUsedLogisticsNumber", Culture); }
        }

        /// <summary>
        /// 正在执行操作，请勿关闭窗口。
        /// </summary>
        public static string RunningNotCloseWindow
        {
            get { return ResourceManager.GetString("RunningNotCloseWindow", Culture); }
        }

        /// <summary>
        /// 发件人设置
        /// </summary>
        public static string SenderSetterHeader
        {
            get { return ResourceManager.GetString("SenderSetterHeader", Culture); }
        }

        /// <summary>
        /// 正在添加店铺，请稍候……
        /// </summary>
        public static string ShopAddingMessage
        {
            get { return ResourceManager.GetString("ShopAddingMessage", Culture); }
        }

        /// <summary>
        /// 店铺设置
        /// </summary>
        public static string ShopSetterHeader
        {
            get { return ResourceManager.GetString("ShopSetterHeader", Culture); }
        }

        /// <summary>
        /// Wish 店铺请到店铺管理中操作，是否打开店铺管理？
        /// </summary>
        public static string WishShopManager
        {
            get { return ResourceManager.GetString("WishShopManager", Culture); }
        }

        /// <summary>
        /// Wish_{0}
        /// </summary>
        public static string WishShopFormat
        {
            get { return ResourceManager.GetString("WishShopFormat", Culture); }
        }

        /// <summary>
        /// Wish
        /// </summary>
        public static string WishTitle
        {
            get { return ResourceManager.GetString("WishTitle", Culture); }
        }

        /// <summary>
        /// 店铺昵称已存在，请换一个。
        /// </summary>
        public static string RepeatShopNickName
        {
            get { return ResourceManager.GetString("RepeatShopNickName", Culture); }
        }

        /// <summary>
        /// 正在获取物流方式……
        /// </summary>
        public static string LoadingShippingWays
        {
            get { return ResourceManager.GetString("LoadingShippingWays", Culture); }
        }

        /// <summary>
        /// 正在下载订单，请稍候再试。
        /// </summary>
        public static string OrderDownloadingMessage
        {
            get { return ResourceManager.GetString("OrderDownloadingMessage", Culture); }
        }

        /// <summary>
        /// 正在合并选中的订单……
        /// </summary>
        public static string MergerSelectedOrdersWaitMessage
        {
            get { return ResourceManager.GetString("MergerSelectedOrdersWaitMessage", Culture); }
        }

        /// <summary>
        /// 正在拆分选中的订单……
        /// </summary>
        public static string SplitSelectedOrdersWaitMessage
        {
            get { return ResourceManager.GetString("SplitSelectedOrdersWaitMessage", Culture); }
        }

        /// <summary>
        /// Wish店铺的授权已失效，请重新授权。
        /// </summary>
        public static string WishRefreshAuthorization
        {
            get { return ResourceManager.GetString("WishRefreshAuthorization", Culture); }
        }

        /// <summary>
        /// 应用未获授权，请重新授权店铺。
        /// </summary>
        public static string UnauthorizedApplications
        {
            get { return ResourceManager.GetString("UnauthorizedApplications", Culture); }
        }

        /// <summary>
        /// 正在标记选中的订单（{0:F0}%）……
        /// </summary>
        public static string DoMarkTheSelectedOrders
        {
            get { return ResourceManager.GetString("DoMarkTheSelectedOrders", Culture); }
        }

        /// <summary>
        /// 正在自动填写物流单号（{0:F0}%）……
        /// </summary>
        public static string AutoFillLogisticsNumber
        {
            get { return ResourceManager.GetString("AutoFillLogisticsNumber", Culture); }
        }

        /// <summary>
        /// 物流单号导入完成。
        /// </summary>
        public static string ImportPostLogisticsNumbersCompleted
        {
            get { return ResourceManager.GetString("ImportPostLogisticsNumbersCompleted", Culture); }
        }

        /// <summary>
        /// 正在导出数据，请稍候……
        /// </summary>
        public static string ExportingDataMessage
        {
            get { return ResourceManager.GetString("ExportingDataMessage", Culture); }
        }

        /// <summary>
        /// 服务器未返回数据，请稍后重试。
        /// </summary>
        public static string ApiUnknownExceptionMessage
        {
            get { return ResourceManager.GetString("ApiUnknownExceptionMessage", Culture); }
        }
        /// <summary>
        /// 复制成功。
        /// </summary>
        public static string CopySucceed
        {
            get { return ResourceManager.GetString("CopySucceed", Culture); }
        }

        /// <summary>
        /// 打印预览
        /// </summary>
        public static string PrintPreviewTitle
        {
            get { return ResourceManager.GetString("PrintPreviewTitle", Culture); }
        }

        /// <summary>
        /// 请至少选择一个订单状态。
        /// </summary>
        public static string AssignOrderStatusMustChooseOne
        {
            get { return ResourceManager.GetString("AssignOrderStatusMustChooseOne", Culture); }
        }

        /// <summary>
        /// 店铺显示名称不能为空。
        /// </summary>
        public static string DispalyShopNameEmptyMessage
        {
            get { return ResourceManager.GetString("DispalyShopNameEmptyMessage", Culture); }
        }

        /// <summary>
        /// 店铺显示名称不能超过50个字符。
        /// </summary>
        public static string InvalidLengthDispalyShopNameMessage
        {
            get { return ResourceManager.GetString("InvalidLengthDispalyShopNameMessage", Culture); }
        }

        /// <summary>
        /// 无效的包裹编号。
        /// </summary>
        public static string InvalidPackageCode
        {
            get { return ResourceManager.GetString("InvalidPackageCode", Culture); }
        }

        /// <summary>
        /// 店铺设置 - {0}
        /// </summary>
        public static string ShopOptionTitleFormat
        {
            get { return ResourceManager.GetString("ShopOptionTitleFormat", Culture); }
        }


        /// <summary>
        /// 获取包裹号失败
        /// </summary>
        public static string GetPackageErrorMessage
        {
            get { return ResourceManager.GetString("GetPackageErrorMessage", Culture); }
        }

        /// <summary>
        /// 该跟踪号已扫描过
        /// </summary>
        public static string ScannedPackageCodeMessage
        {
            get { return ResourceManager.GetString("ScannedPackageCodeMessage", Culture); }
        }

        /// <summary>
        /// 本地物流信息与线上不一致，是否继续？
        /// </summary>
        public static string LogisticsIsNotConsistentConfirm
        {
            get { return ResourceManager.GetString("LogisticsIsNotConsistentConfirm", Culture); }
        }

        /// <summary>
        /// 没有包裹
        /// </summary>
        public static string PackageEmpty
        {
            get { return ResourceManager.GetString("PackageEmpty", Culture); }
        }

        /// <summary>
        /// 包裹号不能为空
        /// </summary>
        public static string ErrorMessageForPackageCodeEmptyValue
        {
            get { return ResourceManager.GetString("ErrorMessageForPackageCodeEmptyValue", Culture); }
        }

        /// <summary>
        /// 包裹号无效
        /// </summary>
        public static string ErrorMessageForPackageCodeInvalidValue
        {
            get { return ResourceManager.GetString("ErrorMessageForPackageCodeInvalidValue", Culture); }
        }

        /// <summary>
        /// 跟踪号无效
        /// </summary>
        public static string InvalidTrackingNumberMessage
        {
            get { return ResourceManager.GetString("InvalidTrackingNumberMessage", Culture); }
        }

        /// <summary>
        /// 数据不能为空
        /// </summary>
        public static string ErrorMessageForDataEmptyValue
        {
            get { return ResourceManager.GetString("ErrorMessageForDataEmptyValue", Culture); }
        }

        /// <summary>
        /// 下载 PayPal 地址
        /// </summary>
        public static string DownLoadPayPalAddress
        {
            get { return ResourceManager.GetString("DownLoadPayPalAddress", Culture); }
        }

        /// <summary>
        /// 下载订单
        /// </summary>
        public static string DownloadOrderTaskTitle
        {
            get { return ResourceManager.GetString("DownloadOrderTaskTitle", Culture); }
        }

        /// <summary>
        /// 正在将本地订单信息上传到云服务器({0:0.00}%)……
        /// </summary>
        public static string AliOrderUploadForServer
        {
            get { return ResourceManager.GetString("AliOrderUploadForServer", Culture); }
        }

        /// <summary>
        /// 正在同步第{0}/{1}个订单…
        /// </summary>
        public static string DownloadOrderProgress
        {
            get { return ResourceManager.GetString("DownloadOrderProgress", Culture); }
        }

        /// <summary>
        /// 请至少选择一种消息类型
        /// </summary>
        public static string ChooseAtLeastOneMessageTypes
        {
            get { return ResourceManager.GetString("ChooseAtLeastOneMessageTypes", Culture); }
        }

        /// <summary>
        /// 站内信
        /// </summary>
        public static string AliMsgSourcesMsgCenter
        {
            get { return ResourceManager.GetString("AliMsgSourcesMsgCenter", Culture); }
        }

        /// <summary>
        /// 订单留言
        /// </summary>
        public static string AliMsgSourcesOrderMsg
        {
            get { return ResourceManager.GetString("AliMsgSourcesOrderMsg", Culture); }
        }

        /// <summary>
        /// 正在删除，请稍候……
        /// </summary>
        public static string WaitDeleteMessage
        {
            get { return ResourceManager.GetString("WaitDeleteMessage", Culture); }
        }

        /// <summary>
        /// 正在同步{0}，第{1}/{2}个…
        /// </summary>
        public static string SynchronizeProgress
        {
            get { return ResourceManager.GetString("SynchronizeProgress", Culture); }
        }

        /// <summary>
        /// 正在标记{0}，第{1}/{2}个…
        /// </summary>
        public static string MarkProgress
        {
            get { return ResourceManager.GetString("MarkProgress", Culture); }
        }

        /// <summary>
        /// 结束时间必须大于开始时间
        /// </summary>
        public static string EndTimeMustBeGreaterThanStartTime
        {
            get { return ResourceManager.GetString("EndTimeMustBeGreaterThanStartTime", Culture); }
        }

        /// <summary>
        /// 文件已被打开，请关闭后再试
        /// </summary>
        public static string FileIsOpen
        {
            get { return ResourceManager.GetString("FileIsOpen", Culture); }
        }

        /// <summary>
        /// 正在导出订单，请稍候…
        /// </summary>
        public static string OrderExporttingWaitMessage
        {
            get { return ResourceManager.GetString("OrderExporttingWaitMessage", Culture); }
        }

        /// <summary>
        /// 该属性已存在
        /// </summary>
        public static string ExistingAttr
        {
            get { return ResourceManager.GetString("ExistingAttr", Culture); }
        }

        /// <summary>
        /// 翻译失败
        /// </summary>
        public static string TranslateFailMessage
        {
            get { return ResourceManager.GetString("TranslateFailMessage", Culture); }
        }

        /// <summary>
        /// 正在加载分类……
        /// </summary>
        public static string CategoryNotLoadNodeValue
        {
            get { return ResourceManager.GetString("CategoryNotLoadNodeValue", Culture); }
        }

        /// <summary>
        /// 正在保存并刊登产品，请稍候……
        /// </summary>
        public static string ProductSaveAndPublishMessage
        {
            get { return ResourceManager.GetString("ProductSaveAndPublishMessage", Culture); }
        }

        /// <summary>
        /// 正在同步产品，请稍候……
        /// </summary>
        public static string ProductSynchronizationMessage
        {
            get { return ResourceManager.GetString("ProductSynchronizationMessage", Culture); }
        }

        /// <summary>
        /// 同步产品成功
        /// </summary>
        public static string ProductSynchronizationSuccessMessage
        {
            get { return ResourceManager.GetString("ProductSynchronizationSuccessMessage", Culture); }
        }

        /// <summary>
        /// 同步产品失败：{0}
        /// </summary>
        public static string ProductSynchronizationFailFormat
        {
            get { return ResourceManager.GetString("ProductSynchronizationFailFormat", Culture); }
        }

        /// <summary>
        /// 正在验证产品，请稍候……
        /// </summary>
        public static string VerifyItem
        {
            get { return ResourceManager.GetString("VerifyItem", Culture); }
        }

        /// <summary>
        /// 包裹号重复，是否继续？
        /// </summary>
        public static string PackageCodeRepeatMessage
        {
            get { return ResourceManager.GetString("PackageCodeRepeatMessage", Culture); }
        }

        /// <summary>
        /// 正在保存包裹物流信息（{0}/{1}）……
        /// </summary>
        public static string SavingPacketLogisticsMessageFormat
        {
            get { return ResourceManager.GetString("SavingPacketLogisticsMessageFormat", Culture); }
        }

        /// <summary>
        /// 确定要移除这条运单号吗？
        /// </summary>
        public static string RemoveInputTrackingNumberItemConfirmMessage
        {
            get { return ResourceManager.GetString("RemoveInputTrackingNumberItemConfirmMessage", Culture); }
        }

        /// <summary>
        /// 请输入包裹号
        /// </summary>
        public static string PleaseInputPackageID
        {
            get { return ResourceManager.GetString("PleaseInputPackageID", Culture); }
        }

        /// <summary>
        /// 包裹号输入有误
        /// </summary>
        public static string InputPackageIDError
        {
            get { return ResourceManager.GetString("InputPackageIDError", Culture); }
        }

        /// <summary>
        /// 该运单号或包裹号已在列表中
        /// </summary>
        public static string RepeatTrackingNumber
        {
            get { return ResourceManager.GetString("RepeatTrackingNumber", Culture); }
        }

        /// <summary>
        /// 没有找到对应的包裹
        /// </summary>
        public static string NotFoundPackage
        {
            get { return ResourceManager.GetString("NotFoundPackage", Culture); }
        }

        /// <summary>
        /// 确认
        /// </summary>
        public static string ConfirmTitle
        {
            get { return ResourceManager.GetString("ConfirmTitle", Culture); }
        }

        /// <summary>
        /// 店铺 {0} 的 {1} 初始化失败：{2}
        /// </summary>
        public static string InitializingFailedMessageFormat
        {
            get { return ResourceManager.GetString("InitializingFailedMessageFormat", Culture); }
        }

        /// <summary>
        /// 正在加载订单，请稍候……
        /// </summary>
        public static string LoadOrderWaitMessage
        {
            get { return ResourceManager.GetString("LoadOrderWaitMessage", Culture); }
        }

        /// <summary>
        /// 请先选择订单
        /// </summary>
        public static string NotSelectedToOrder
        {
            get { return ResourceManager.GetString("NotSelectedToOrder", Culture); }
        }

        /// <summary>
        /// 请选择订单状态
        /// </summary>
        public static string MustSelectedOrderStatus
        {
            get { return ResourceManager.GetString("MustSelectedOrderStatus", Culture); }
        }

        /// <summary>
        /// 请选择标记
        /// </summary>
        public static string NotSelectMarkItemsMessage
        {
            get { return ResourceManager.GetString("NotSelectMarkItemsMessage", Culture); }
        }

        /// <summary>
        /// 同步选中的产品
        /// </summary>
        public static string SyncSelectedProducts
        {
            get { return ResourceManager.GetString("SyncSelectedProducts", Culture); }
        }

        /// <summary>
        /// 更新站点 {0} 的分类与政策
        /// </summary>
        public static string BaseDetails
        {
            get { return ResourceManager.GetString("BaseDetails", Culture); }
        }

        /// <summary>
        /// 下架产品
        /// </summary>
        public static string OnlineOfflineProductSearchItemTag
        {
            get { return ResourceManager.GetString("OnlineOfflineProductSearchItemTag", Culture); }
        }

        /// <summary>
        /// 重新上架产品
        /// </summary>
        public static string ProductsListed
        {
            get { return ResourceManager.GetString("ProductsListed", Culture); }
        }

        /// <summary>
        /// 请先选择站点
        /// </summary>
        public static string PleaseSelectSite
        {
            get { return ResourceManager.GetString("PleaseSelectSite", Culture); }
        }

        /// <summary>
        /// 值不能为空
        /// </summary>
        public static string EmptyValueErrorMessage
        {
            get { return ResourceManager.GetString("EmptyValueErrorMessage", Culture); }
        }

        /// <summary>
        /// 同步所有产品{0}
        /// </summary>
        public static string SyncAllProducts
        {
            get { return ResourceManager.GetString("SyncAllProducts", Culture); }
        }

        /// <summary>
        /// 保存产品
        /// </summary>
        public static string ProductSaveTitle
        {
            get { return ResourceManager.GetString("ProductSaveTitle", Culture); }
        }

        /// <summary>
        /// 正在保存产品，请稍候...
        /// </summary>
        public static string ProductSaveMessage
        {
            get { return ResourceManager.GetString("ProductSaveMessage", Culture); }
        }

        /// <summary>
        /// 产品已保存。
        /// </summary>
        public static string ProductSaveSuccessMessage
        {
            get { return ResourceManager.GetString("ProductSaveSuccessMessage", Culture); }
        }

        /// <summary>
        /// 保存产品失败：{0}
        /// </summary>
        public static string ProductSaveFailFormat
        {
            get { return ResourceManager.GetString("ProductSaveFailFormat", Culture); }
        }

        /// <summary>
        /// 保存草稿
        /// </summary>
        public static string ProductSaveDraftTitle
        {
            get { return ResourceManager.GetString("ProductSaveDraftTitle", Culture); }
        }

        /// <summary>
        /// 正在保存草稿，请稍候...
        /// </summary>
        public static string ProductSaveDraftMessage
        {
            get { return ResourceManager.GetString("ProductSaveDraftMessage", Culture); }
        }

        /// <summary>
        /// 草稿已保存。
        /// </summary>
        public static string ProductSaveDraftSuccessMessage
        {
            get { return ResourceManager.GetString("ProductSaveDraftSuccessMessage", Culture); }
        }

        /// <summary>
        /// 保存草稿失败：{0}
        /// </summary>
        public static string ProductSaveDraftFailFormat
        {
            get { return ResourceManager.GetString("ProductSaveDraftFailFormat", Culture); }
        }

        /// <summary>
        /// 另存为新产品
        /// </summary>
        public static string ProductSaveAsTitle
        {
            get { return ResourceManager.GetString("ProductSaveAsTitle", Culture); }
        }

        /// <summary>
        /// 正在另存为新产品，请稍候...
        /// </summary>
        public static string ProductSaveAsMessage
        {
            get { return ResourceManager.GetString("ProductSaveAsMessage", Culture); }
        }

        /// <summary>
        /// 已另存为新产品。
        /// </summary>
        public static string ProductSaveAsSuccessMessage
        {
            get { return ResourceManager.GetString("ProductSaveAsSuccessMessage", Culture); }
        }

        /// <summary>
        /// 另存为新产品失败。
        /// </summary>
        public static string ProductSaveAsFailMessage
        {
            get { return ResourceManager.GetString("ProductSaveAsFailMessage", Culture); }
        }

        /// <summary>
        /// 另存为新产品失败：{0}
        /// </summary>
        public static string ProductSaveAsFailFormat
        {
            get { return ResourceManager.GetString("ProductSaveAsFailFormat", Culture); }
        }

        /// <summary>
        /// 保存并发布产品
        /// </summary>
        public static string ProductSaveAndPublishTitle
        {
            get { return ResourceManager.GetString("ProductSaveAndPublishTitle", Culture); }
        }

        /// <summary>
        /// 产品已保存并发布。
        /// </summary>
        public static string ProductSaveAndPublishSuccessMessage
        {
            get { return ResourceManager.GetString("ProductSaveAndPublishSuccessMessage", Culture); }
        }

        /// <summary>
        /// 产品保存并发布失败。
        /// </summary>
        public static string ProductSaveAndPublishFailMessage
        {
            get { return ResourceManager.GetString("ProductSaveAndPublishFailMessage", Culture); }
        }

        /// <summary>
        /// 产品保存并发布失败：{0}
        /// </summary>
        public static string ProductSaveAndPublishFailFormat
        {
            get { return ResourceManager.GetString("ProductSaveAndPublishFailFormat", Culture); }
        }

        /// <summary>
        /// 同步产品
        /// </summary>
        public static string ProductSynchronizationTitle
        {
            get { return ResourceManager.GetString("ProductSynchronizationTitle", Culture); }
        }

        /// <summary>
        /// 同步产品失败。
        /// </summary>
        public static string ProductSynchronizationFailMessage
        {
            get { return ResourceManager.GetString("ProductSynchronizationFailMessage", Culture); }
        }

        /// <summary>
        /// 读取产品失败：{0}
        /// </summary>
        public static string LoadProductFailFormat
        {
            get { return ResourceManager.GetString("LoadProductFailFormat", Culture); }
        }

        /// <summary>
        /// 请输入大于0的价格。
        /// </summary>
        public static string SkuPriceInvalid
        {
            get { return ResourceManager.GetString("SkuPriceInvalid", Culture); }
        }

        /// <summary>
        /// 请输入有效的整数。
        /// </summary>
        public static string InvalidInt64
        {
            get { return ResourceManager.GetString("InvalidInt64", Culture); }
        }

        /// <summary>
        /// 只有已发布的产品才能下载自定义信息。
        /// </summary>
        public static string OnlyOnlineProductsToDownloadCustomInfo
        {
            get { return ResourceManager.GetString("OnlyOnlineProductsToDownloadCustomInfo", Culture); }
        }

        /// <summary>
        /// 只有已发布的产品才能上传自定义信息。
        /// </summary>
        public static string OnlyOnlineProductsToUploadCustomInfo
        {
            get { return ResourceManager.GetString("OnlyOnlineProductsToUploadCustomInfo", Culture); }
        }

        /// <summary>
        /// 自定义信息已下载。
        /// </summary>
        public static string DownloadCustomInfoSuccess
        {
            get { return ResourceManager.GetString("DownloadCustomInfoSuccess", Culture); }
        }

        /// <summary>
        /// 下载自定义信息失败。
        /// </summary>
        public static string DownloadCustomInfoFail
        {
            get { return ResourceManager.GetString("DownloadCustomInfoFail", Culture); }
        }

        /// <summary>
        /// 自定义信息已上传。
        /// </summary>
        public static string UploadCustomInfoSuccess
        {
            get { return ResourceManager.GetString("UploadCustomInfoSuccess", Culture); }
        }

        /// <summary>
        /// 自定义信息已保存。
        /// </summary>
        public static string SaveCustomInfoSuccess
        {
            get { return ResourceManager.GetString("SaveCustomInfoSuccess", Culture); }
        }

        /// <summary>
        /// 上传到服务器失败。
        /// </summary>
        public static string UploadServerFailMessage
        {
            get { return ResourceManager.GetString("UploadServerFailMessage", Culture); }
        }

        /// <summary>
        /// 全部纠纷
        /// </summary>
        public static string AllIssueOrder
        {
            get { return ResourceManager.GetString("AllIssueOrder", Culture); }
        }

        /// <summary>
        /// 等待卖家收货
        /// </summary>
        public static string WAITSELLERRECEIVEGOODS
        {
            get { return ResourceManager.GetString("WAITSELLERRECEIVEGOODS", Culture); }
        }

        /// <summary>
        /// 等待卖家确认
        /// </summary>
        public static string WAITSELLERCONFIRMREFUND
        {
            get { return ResourceManager.GetString("WAITSELLERCONFIRMREFUND", Culture); }
        }

        /// <summary>
        /// 纠纷已取消
        /// </summary>
        public static string CANCELEDISSUE
        {
            get { return ResourceManager.GetString("CANCELEDISSUE", Culture); }
        }

        /// <summary>
        /// 正在下载纠纷
        /// </summary>
        public static string DownloadIssueing
        {
            get { return ResourceManager.GetString("DownloadIssueing", Culture); }
        }

        /// <summary>
        /// 正在删除纠纷 {0}/{1}
        /// </summary>
        public static string DeleteIssueInfo
        {
            get { return ResourceManager.GetString("DeleteIssueInfo", Culture); }
        }

        /// <summary>
        /// 正在删除纠纷...
        /// </summary>
        public static string DeleteIssueInfoing
        {
            get { return ResourceManager.GetString("DeleteIssueInfoing", Culture); }
        }

        /// <summary>
        /// 请输入{0}，多个用逗号隔开
        /// </summary>
        public static string SearchMessage
        {
            get { return ResourceManager.GetString("SearchMessage", Culture); }
        }

        /// <summary>
        /// 读取纠纷失败：{0}
        /// </summary>
        public static string InitializingIssueMessageFormat
        {
            get { return ResourceManager.GetString("InitializingIssueMessageFormat", Culture); }
        }
    

        /// <summary>
        /// 全部订单
        /// </summary>
        public static string OrderCategoryForAllTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForAllTitle", Culture); }
        }

        /// <summary>
        /// 其它订单
        /// </summary>
        public static string OrderCategoryForNoneTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForNoneTitle", Culture); }
        }

        /// <summary>
        /// 菜鸟海外仓
        /// </summary>
        public static string CaiNiaoTitle
        {
            get { return ResourceManager.GetString("CaiNiaoTitle", Culture); }
        }

        /// <summary>
        /// 等待发货
        /// </summary>
        public static string OrderCategoryForWaitSendTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForWaitSendTitle", Culture); }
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
        /// 已完成
        /// </summary>
        public static string OrderCategoryForFinishTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForFinishTitle", Culture); }
        }

        /// <summary>
        /// 异常订单
        /// </summary>
        public static string OrderCategoryForExceptionTitle
        {
            get { return ResourceManager.GetString("OrderCategoryForExceptionTitle", Culture); }
        }

        /// <summary>
        /// 发货失败
        /// </summary>
        public static string SendFailTitle
        {
            get { return ResourceManager.GetString("SendFailTitle", Culture); }
        }

        /// <summary>
        /// 等待申请运单号
        /// </summary>
        public static string WaitApplyTitle
        {
            get { return ResourceManager.GetString("WaitApplyTitle", Culture); }
        }

        /// <summary>
        /// 等待分配运单号
        /// </summary>
        public static string WaitAllotTitle
        {
            get { return ResourceManager.GetString("WaitAllotTitle", Culture); }
        }

        /// <summary>
        /// 申请成功
        /// </summary>
        public static string ApplySuccessTitle
        {
            get { return ResourceManager.GetString("ApplySuccessTitle", Culture); }
        }

        /// <summary>
        /// 参数无效
        /// </summary>
        public static string InvalidParameter
        {
            get { return ResourceManager.GetString("InvalidParameter", Culture); }
        }

        /// <summary>
        /// 您没有操作该店铺的权限
        /// </summary>
        public static string YouAreNotAuthorizedToOperateTheShop
        {
            get { return ResourceManager.GetString("YouAreNotAuthorizedToOperateTheShop", Culture); }
        }
    }
}
