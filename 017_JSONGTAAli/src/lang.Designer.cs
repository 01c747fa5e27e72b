namespace JSON.GTA.Ali
{
    /// <summary>
    /// The module's texts (lang.resx, resource JSON.GTA.Ali.lang).
    /// </summary>
    public class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ali.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string AddProductWindowTitle
        {
            get { return ResourceManager.GetString("AddProductWindowTitle", Culture); }
        }

        public static string AliLoginTitle
        {
            get { return ResourceManager.GetString("AliLoginTitle", Culture); }
        }

        public static string AllMainImg
        {
            get { return ResourceManager.GetString("AllMainImg", Culture); }
        }

        public static string ArticleNDataFillInTheWrong
        {
            get { return ResourceManager.GetString("ArticleNDataFillInTheWrong", Culture); }
        }

        public static string AuthorizationCodeEmpty
        {
            get { return ResourceManager.GetString("AuthorizationCodeEmpty", Culture); }
        }

        public static string AutoFillProductCustomForOnlineProcessMessage
        {
            get { return ResourceManager.GetString("AutoFillProductCustomForOnlineProcessMessage", Culture); }
        }

        public static string BatchLogisticsRemarkTitle
        {
            get { return ResourceManager.GetString("BatchLogisticsRemarkTitle", Culture); }
        }

        public static string BatchPostAccountAddressTitle
        {
            get { return ResourceManager.GetString("BatchPostAccountAddressTitle", Culture); }
        }

        public static string BatchPostAccountIdTitle
        {
            get { return ResourceManager.GetString("BatchPostAccountIdTitle", Culture); }
        }

        public static string BatchPostAccountNameTitle
        {
            get { return ResourceManager.GetString("BatchPostAccountNameTitle", Culture); }
        }

        public static string BatchReturnPostOfficeTitle
        {
            get { return ResourceManager.GetString("BatchReturnPostOfficeTitle", Culture); }
        }

        public static string BuyersName
        {
            get { return ResourceManager.GetString("BuyersName", Culture); }
        }

        public static string CancelEvaluation
        {
            get { return ResourceManager.GetString("CancelEvaluation", Culture); }
        }

        public static string ComfirmDeleteLogisticeMessage
        {
            get { return ResourceManager.GetString("ComfirmDeleteLogisticeMessage", Culture); }
        }

        public static string ComfirmDeleteOrderProductMessage
        {
            get { return ResourceManager.GetString("ComfirmDeleteOrderProductMessage", Culture); }
        }

        public static string ComfirmDownloadAllOrderFromServer
        {
            get { return ResourceManager.GetString("ComfirmDownloadAllOrderFromServer", Culture); }
        }

        public static string ComfirmDownloadSelectOrderFromServerFormat
        {
            get { return ResourceManager.GetString("ComfirmDownloadSelectOrderFromServerFormat", Culture); }
        }

        public static string ComfirmSelectOrdersSumbitSendOut
        {
            get { return ResourceManager.GetString("ComfirmSelectOrdersSumbitSendOut", Culture); }
        }

        public static string ComfirmStartEvaluation
        {
            get { return ResourceManager.GetString("ComfirmStartEvaluation", Culture); }
        }

        public static string ComfirmUploadAllOrderToServer
        {
            get { return ResourceManager.GetString("ComfirmUploadAllOrderToServer", Culture); }
        }

        public static string ComfirmUploadSelectOrderToServerFormat
        {
            get { return ResourceManager.GetString("ComfirmUploadSelectOrderToServerFormat", Culture); }
        }

        public static string ConfirmAutoFillForOnline
        {
            get { return ResourceManager.GetString("ConfirmAutoFillForOnline", Culture); }
        }

        public static string ConfirmChangeOrderLocalStateFromat
        {
            get { return ResourceManager.GetString("ConfirmChangeOrderLocalStateFromat", Culture); }
        }

        public static string ConfirmClearCostPrice
        {
            get { return ResourceManager.GetString("ConfirmClearCostPrice", Culture); }
        }

        public static string ConfirmClearDeclarePrice
        {
            get { return ResourceManager.GetString("ConfirmClearDeclarePrice", Culture); }
        }

        public static string ConfirmClearDeclareWeight
        {
            get { return ResourceManager.GetString("ConfirmClearDeclareWeight", Culture); }
        }

        public static string ConfirmDeleteSelectionOrdersMessageFormat
        {
            get { return ResourceManager.GetString("ConfirmDeleteSelectionOrdersMessageFormat", Culture); }
        }

        public static string ConfirmDownloadForServer
        {
            get { return ResourceManager.GetString("ConfirmDownloadForServer", Culture); }
        }

        public static string ConfirmDownloadSelectMessage
        {
            get { return ResourceManager.GetString("ConfirmDownloadSelectMessage", Culture); }
        }

        public static string ConfirmIsContinueEvaluate
        {
            get { return ResourceManager.GetString("ConfirmIsContinueEvaluate", Culture); }
        }

        public static string ConfirmIsExitCurrentWindow
        {
            get { return ResourceManager.GetString("ConfirmIsExitCurrentWindow", Culture); }
        }

        public static string ConfirmIsSavedExit
        {
            get { return ResourceManager.GetString("ConfirmIsSavedExit", Culture); }
        }

        public static string ConfirmMappingProperty
        {
            get { return ResourceManager.GetString("ConfirmMappingProperty", Culture); }
        }

        public static string ConfirmRemoveCurrentItem
        {
            get { return ResourceManager.GetString("ConfirmRemoveCurrentItem", Culture); }
        }

        public static string ConfirmRemoveItemMessage
        {
            get { return ResourceManager.GetString("ConfirmRemoveItemMessage", Culture); }
        }

        public static string ConfirmRemoveSubmittedSelectProductForField
        {
            get { return ResourceManager.GetString("ConfirmRemoveSubmittedSelectProductForField", Culture); }
        }

        public static string ConfirmSaveAll
        {
            get { return ResourceManager.GetString("ConfirmSaveAll", Culture); }
        }

        public static string ConfirmSaveAllAndUpload
        {
            get { return ResourceManager.GetString("ConfirmSaveAllAndUpload", Culture); }
        }

        public static string ConfirmSaveSucceedIsClosed
        {
            get { return ResourceManager.GetString("ConfirmSaveSucceedIsClosed", Culture); }
        }

        public static string ConfirmSelectTemplate
        {
            get { return ResourceManager.GetString("ConfirmSelectTemplate", Culture); }
        }

        public static string ConfirmSendMessage
        {
            get { return ResourceManager.GetString("ConfirmSendMessage", Culture); }
        }

        public static string ConfirmSubmitSelectProductForField
        {
            get { return ResourceManager.GetString("ConfirmSubmitSelectProductForField", Culture); }
        }

        public static string ConfirmWhetherToOverwriteTheFilled
        {
            get { return ResourceManager.GetString("ConfirmWhetherToOverwriteTheFilled", Culture); }
        }

        public static string CopyFailMessage
        {
            get { return ResourceManager.GetString("CopyFailMessage", Culture); }
        }

        public static string CopySucceedMessage
        {
            get { return ResourceManager.GetString("CopySucceedMessage", Culture); }
        }

        public static string CopySuccessMessage
        {
            get { return ResourceManager.GetString("CopySuccessMessage", Culture); }
        }

        public static string DeclareCnName
        {
            get { return ResourceManager.GetString("DeclareCnName", Culture); }
        }

        public static string DeclareEnName
        {
            get { return ResourceManager.GetString("DeclareEnName", Culture); }
        }

        public static string DetailModuleCountThan2Message
        {
            get { return ResourceManager.GetString("DetailModuleCountThan2Message", Culture); }
        }

        public static string Download
        {
            get { return ResourceManager.GetString("Download", Culture); }
        }

        public static string DownloadSelectIssue
        {
            get { return ResourceManager.GetString("DownloadSelectIssue", Culture); }
        }

        public static string EditProductWindowTitle
        {
            get { return ResourceManager.GetString("EditProductWindowTitle", Culture); }
        }

        public static string EmptyMessageTemplateInfoTitle
        {
            get { return ResourceManager.GetString("EmptyMessageTemplateInfoTitle", Culture); }
        }

        public static string EvaluationCompletedMessageFormat
        {
            get { return ResourceManager.GetString("EvaluationCompletedMessageFormat", Culture); }
        }

        public static string EvaluationMessageFormat
        {
            get { return ResourceManager.GetString("EvaluationMessageFormat", Culture); }
        }

        public static string EvaluationTitleNoEmpty
        {
            get { return ResourceManager.GetString("EvaluationTitleNoEmpty", Culture); }
        }

        public static string ExceptionOrderInoperableMessageFormat
        {
            get { return ResourceManager.GetString("ExceptionOrderInoperableMessageFormat", Culture); }
        }

        public static string FilterProductWindowMessageFormat
        {
            get { return ResourceManager.GetString("FilterProductWindowMessageFormat", Culture); }
        }

        public static string FilterProductWindowTitleFormat
        {
            get { return ResourceManager.GetString("FilterProductWindowTitleFormat", Culture); }
        }

        public static string FirstMainImg
        {
            get { return ResourceManager.GetString("FirstMainImg", Culture); }
        }

        public static string GrowthId
        {
            get { return ResourceManager.GetString("GrowthId", Culture); }
        }

        public static string InitializingDatas
        {
            get { return ResourceManager.GetString("InitializingDatas", Culture); }
        }

        public static string InputAdjustCostPriceTitle
        {
            get { return ResourceManager.GetString("InputAdjustCostPriceTitle", Culture); }
        }

        public static string InputAdjustDeclarePriceTitle
        {
            get { return ResourceManager.GetString("InputAdjustDeclarePriceTitle", Culture); }
        }

        public static string InputAdjustDeclareWeightTitle
        {
            get { return ResourceManager.GetString("InputAdjustDeclareWeightTitle", Culture); }
        }

        public static string InputAdjustProductNumTitle
        {
            get { return ResourceManager.GetString("InputAdjustProductNumTitle", Culture); }
        }

        public static string InvalidShopMessage
        {
            get { return ResourceManager.GetString("InvalidShopMessage", Culture); }
        }

        public static string IsFail
        {
            get { return ResourceManager.GetString("IsFail", Culture); }
        }

        public static string IsSendingAMessageCanNotBeClosed
        {
            get { return ResourceManager.GetString("IsSendingAMessageCanNotBeClosed", Culture); }
        }

        public static string LoadingDatas
        {
            get { return ResourceManager.GetString("LoadingDatas", Culture); }
        }

        public static string LoadingTrackInfoMessage
        {
            get { return ResourceManager.GetString("LoadingTrackInfoMessage", Culture); }
        }

        public static string MainSku
        {
            get { return ResourceManager.GetString("MainSku", Culture); }
        }

        public static string MatchPropertyExecuting
        {
            get { return ResourceManager.GetString("MatchPropertyExecuting", Culture); }
        }

        public static string MessageAboutOrderTitle
        {
            get { return ResourceManager.GetString("MessageAboutOrderTitle", Culture); }
        }

        public static string MessageContentInvalidAgrumentKey
        {
            get { return ResourceManager.GetString("MessageContentInvalidAgrumentKey", Culture); }
        }

        public static string MessageContentNoEmpty
        {
            get { return ResourceManager.GetString("MessageContentNoEmpty", Culture); }
        }

        public static string MessageContentToolLength
        {
            get { return ResourceManager.GetString("MessageContentToolLength", Culture); }
        }

        public static string MessageTemplateContentNoEmpty
        {
            get { return ResourceManager.GetString("MessageTemplateContentNoEmpty", Culture); }
        }

        public static string MessageTemplateTitleNoEmpty
        {
            get { return ResourceManager.GetString("MessageTemplateTitleNoEmpty", Culture); }
        }

        public static string NewMessageTitle
        {
            get { return ResourceManager.GetString("NewMessageTitle", Culture); }
        }

        public static string NoMessage
        {
            get { return ResourceManager.GetString("NoMessage", Culture); }
        }

        public static string NoSelectItemsMessage
        {
            get { return ResourceManager.GetString("NoSelectItemsMessage", Culture); }
        }

        public static string NoSelectProductMessage
        {
            get { return ResourceManager.GetString("NoSelectProductMessage", Culture); }
        }

        public static string NoSelectWedgetMessage
        {
            get { return ResourceManager.GetString("NoSelectWedgetMessage", Culture); }
        }

        public static string NoShopTip
        {
            get { return ResourceManager.GetString("NoShopTip", Culture); }
        }

        public static string NotEvaluationOrder
        {
            get { return ResourceManager.GetString("NotEvaluationOrder", Culture); }
        }

        public static string NotFindCanUploadOrder
        {
            get { return ResourceManager.GetString("NotFindCanUploadOrder", Culture); }
        }

        public static string NotInitProductMessage
        {
            get { return ResourceManager.GetString("NotInitProductMessage", Culture); }
        }

        public static string NotSelectMarkItemsMessage
        {
            get { return ResourceManager.GetString("NotSelectMarkItemsMessage", Culture); }
        }

        public static string NotSelectedAllProductAndAllQuantityMessage
        {
            get { return ResourceManager.GetString("NotSelectedAllProductAndAllQuantityMessage", Culture); }
        }

        public static string NotSelectedOnlineProductMessage
        {
            get { return ResourceManager.GetString("NotSelectedOnlineProductMessage", Culture); }
        }

        public static string NotSelectedProductMessage
        {
            get { return ResourceManager.GetString("NotSelectedProductMessage", Culture); }
        }

        public static string OldSkuCode
        {
            get { return ResourceManager.GetString("OldSkuCode", Culture); }
        }

        public static string OnlineImageNotAddWatermarkMessage
        {
            get { return ResourceManager.GetString("OnlineImageNotAddWatermarkMessage", Culture); }
        }

        public static string OnlyOnlineProductCanEditSources
        {
            get { return ResourceManager.GetString("OnlyOnlineProductCanEditSources", Culture); }
        }

        public static string OnlyPackDeliveryOperateOrderPacketMessage
        {
            get { return ResourceManager.GetString("OnlyPackDeliveryOperateOrderPacketMessage", Culture); }
        }

        public static string OnlyWaitSendOrderEditProductMessage
        {
            get { return ResourceManager.GetString("OnlyWaitSendOrderEditProductMessage", Culture); }
        }

        public static string OpenWangWang
        {
            get { return ResourceManager.GetString("OpenWangWang", Culture); }
        }

        public static string OrderArchiveNotOperate
        {
            get { return ResourceManager.GetString("OrderArchiveNotOperate", Culture); }
        }

        public static string OrderDownloadingMessage
        {
            get { return ResourceManager.GetString("OrderDownloadingMessage", Culture); }
        }

        public static string OrderLocalStatusNotNeedChange
        {
            get { return ResourceManager.GetString("OrderLocalStatusNotNeedChange", Culture); }
        }

        public static string OrderProdcutInfo
        {
            get { return ResourceManager.GetString("OrderProdcutInfo", Culture); }
        }

        public static string OrderRelationMessage
        {
            get { return ResourceManager.GetString("OrderRelationMessage", Culture); }
        }

        public static string PackageCodeColumnNotNull
        {
            get { return ResourceManager.GetString("PackageCodeColumnNotNull", Culture); }
        }

        public static string PackageInfo
        {
            get { return ResourceManager.GetString("PackageInfo", Culture); }
        }

        public static string PackageMustContainTwoProductsMessage
        {
            get { return ResourceManager.GetString("PackageMustContainTwoProductsMessage", Culture); }
        }

        public static string PayTime
        {
            get { return ResourceManager.GetString("PayTime", Culture); }
        }

        public static string QualificationStruct
        {
            get { return ResourceManager.GetString("QualificationStruct", Culture); }
        }

        public static string RecallDownLook
        {
            get { return ResourceManager.GetString("RecallDownLook", Culture); }
        }

        public static string RecallMessage
        {
            get { return ResourceManager.GetString("RecallMessage", Culture); }
        }

        public static string ReceiverInfo
        {
            get { return ResourceManager.GetString("ReceiverInfo", Culture); }
        }

        public static string SaveAndUploadProductCustomInfoProcessMessage
        {
            get { return ResourceManager.GetString("SaveAndUploadProductCustomInfoProcessMessage", Culture); }
        }

        public static string SaveProductCustomInfoProcessMessage
        {
            get { return ResourceManager.GetString("SaveProductCustomInfoProcessMessage", Culture); }
        }

        public static string SaveProductCustomInfoToInventory
        {
            get { return ResourceManager.GetString("SaveProductCustomInfoToInventory", Culture); }
        }

        public static string SelectContentName
        {
            get { return ResourceManager.GetString("SelectContentName", Culture); }
        }

        public static string SelectOrderPacketUnderTheSeveralMessageFormat
        {
            get { return ResourceManager.GetString("SelectOrderPacketUnderTheSeveralMessageFormat", Culture); }
        }

        public static string SelectedQuantityOutOfRangeExceptionMessage
        {
            get { return ResourceManager.GetString("SelectedQuantityOutOfRangeExceptionMessage", Culture); }
        }

        public static string SendMessageTaskRecordTitle
        {
            get { return ResourceManager.GetString("SendMessageTaskRecordTitle", Culture); }
        }

        public static string SendOrderMessageArgumentBuyerId
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentBuyerId", Culture); }
        }

        public static string SendOrderMessageArgumentBuyerName
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentBuyerName", Culture); }
        }

        public static string SendOrderMessageArgumentLogistics
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentLogistics", Culture); }
        }

        public static string SendOrderMessageArgumentLogisticsLaseEventMessage
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentLogisticsLaseEventMessage", Culture); }
        }

        public static string SendOrderMessageArgumentLogisticsLaseEventTime
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentLogisticsLaseEventTime", Culture); }
        }

        public static string SendOrderMessageArgumentLogisticsStatus
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentLogisticsStatus", Culture); }
        }

        public static string SendOrderMessageArgumentOrderId
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentOrderId", Culture); }
        }

        public static string SendOrderMessageArgumentRelatedOrderCount
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentRelatedOrderCount", Culture); }
        }

        public static string SendOrderMessageArgumentRelatedOrderIds
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentRelatedOrderIds", Culture); }
        }

        public static string SendOrderMessageArgumentTrackingNumber
        {
            get { return ResourceManager.GetString("SendOrderMessageArgumentTrackingNumber", Culture); }
        }

        public static string SeqId
        {
            get { return ResourceManager.GetString("SeqId", Culture); }
        }

        public static string SplitOrderOnlyAccordingToMergeOrderMessage
        {
            get { return ResourceManager.GetString("SplitOrderOnlyAccordingToMergeOrderMessage", Culture); }
        }

        public static string SubmitSendOutNotSelectPackageMessage
        {
            get { return ResourceManager.GetString("SubmitSendOutNotSelectPackageMessage", Culture); }
        }

        public static string SubmittedOrderPackageInoperableMessage
        {
            get { return ResourceManager.GetString("SubmittedOrderPackageInoperableMessage", Culture); }
        }

        public static string SuccessCancelEvaluation
        {
            get { return ResourceManager.GetString("SuccessCancelEvaluation", Culture); }
        }

        public static string SumbitSendOutErrorMessage
        {
            get { return ResourceManager.GetString("SumbitSendOutErrorMessage", Culture); }
        }

        public static string SumbitSendOutFinishMessage
        {
            get { return ResourceManager.GetString("SumbitSendOutFinishMessage", Culture); }
        }

        public static string TipOfForeignSKU
        {
            get { return ResourceManager.GetString("TipOfForeignSKU", Culture); }
        }

        public static string TrackNumber
        {
            get { return ResourceManager.GetString("TrackNumber", Culture); }
        }

        public static string TrackingNumberColumnNotNull
        {
            get { return ResourceManager.GetString("TrackingNumberColumnNotNull", Culture); }
        }

        public static string UploadTemplateLoading
        {
            get { return ResourceManager.GetString("UploadTemplateLoading", Culture); }
        }

        public static string WaitBuildPrintDatasMessage
        {
            get { return ResourceManager.GetString("WaitBuildPrintDatasMessage", Culture); }
        }

        public static string WaitLoadPrintDatasMessage
        {
            get { return ResourceManager.GetString("WaitLoadPrintDatasMessage", Culture); }
        }

        public static string WaitingUpdateMarkMessage
        {
            get { return ResourceManager.GetString("WaitingUpdateMarkMessage", Culture); }
        }

        public static string WarehouseOrderInputDeclareProductCategoryCnDesc
        {
            get { return ResourceManager.GetString("WarehouseOrderInputDeclareProductCategoryCnDesc", Culture); }
        }

        public static string WarehouseOrderInputDeclareProductCategoryEnDesc
        {
            get { return ResourceManager.GetString("WarehouseOrderInputDeclareProductCategoryEnDesc", Culture); }
        }

        public static string WarehouseOrderInputDomesticLogisticsCompany
        {
            get { return ResourceManager.GetString("WarehouseOrderInputDomesticLogisticsCompany", Culture); }
        }

        public static string WarehouseOrderInputDomesticTrackingNo
        {
            get { return ResourceManager.GetString("WarehouseOrderInputDomesticTrackingNo", Culture); }
        }

        public static string WarehouseOrderIsContainsBattery
        {
            get { return ResourceManager.GetString("WarehouseOrderIsContainsBattery", Culture); }
        }

        public static string inventoryProductName
        {
            get { return ResourceManager.GetString("inventoryProductName", Culture); }
        }

        public static string productName
        {
            get { return ResourceManager.GetString("productName", Culture); }
        }

        public static string productQuantity
        {
            get { return ResourceManager.GetString("productQuantity", Culture); }
        }

        public static string productType
        {
            get { return ResourceManager.GetString("productType", Culture); }
        }

        public static string sku
        {
            get { return ResourceManager.GetString("sku", Culture); }
        }

        public static string variable
        {
            get { return ResourceManager.GetString("variable", Culture); }
        }
    }
}
