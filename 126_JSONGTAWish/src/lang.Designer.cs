namespace JSON.GTA.Wish
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class lang
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal lang()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("JSON.GTA.Wish.lang", typeof(lang).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AddWishShopHelpr { get { return ResourceManager.GetString("AddWishShopHelpr", resourceCulture); } }
        internal static string AlreadyOnePage { get { return ResourceManager.GetString("AlreadyOnePage", resourceCulture); } }
        internal static string AppealToWishSupportSuccess { get { return ResourceManager.GetString("AppealToWishSupportSuccess", resourceCulture); } }
        internal static string AssociatedAilShop { get { return ResourceManager.GetString("AssociatedAilShop", resourceCulture); } }
        internal static string AuthorizationCodeEmpty { get { return ResourceManager.GetString("AuthorizationCodeEmpty", resourceCulture); } }
        internal static string BatchLocalRemarkTitle { get { return ResourceManager.GetString("BatchLocalRemarkTitle", resourceCulture); } }
        internal static string BatchLogisticsCostTitle { get { return ResourceManager.GetString("BatchLogisticsCostTitle", resourceCulture); } }
        internal static string BatchLogisticsRemarkTitle { get { return ResourceManager.GetString("BatchLogisticsRemarkTitle", resourceCulture); } }
        internal static string BatchLogisticsWeightTitle { get { return ResourceManager.GetString("BatchLogisticsWeightTitle", resourceCulture); } }
        internal static string BatchPublished { get { return ResourceManager.GetString("BatchPublished", resourceCulture); } }
        internal static string CloseTicketSuccess { get { return ResourceManager.GetString("CloseTicketSuccess", resourceCulture); } }
        internal static string ComfirmSelectOrdersModifySendOut { get { return ResourceManager.GetString("ComfirmSelectOrdersModifySendOut", resourceCulture); } }
        internal static string ComfirmSelectOrdersSumbitSendOut { get { return ResourceManager.GetString("ComfirmSelectOrdersSumbitSendOut", resourceCulture); } }
        internal static string ConfirmWhetherToOverwriteTheFilled { get { return ResourceManager.GetString("ConfirmWhetherToOverwriteTheFilled", resourceCulture); } }
        internal static string CopySuccessMessage { get { return ResourceManager.GetString("CopySuccessMessage", resourceCulture); } }
        internal static string DeclareCnName { get { return ResourceManager.GetString("DeclareCnName", resourceCulture); } }
        internal static string DeclareEnName { get { return ResourceManager.GetString("DeclareEnName", resourceCulture); } }
        internal static string DeleteProduct { get { return ResourceManager.GetString("DeleteProduct", resourceCulture); } }
        internal static string DetermineDeleteOrder { get { return ResourceManager.GetString("DetermineDeleteOrder", resourceCulture); } }
        internal static string DetermineOperating { get { return ResourceManager.GetString("DetermineOperating", resourceCulture); } }
        internal static string DetermineReset { get { return ResourceManager.GetString("DetermineReset", resourceCulture); } }
        internal static string DownloadAllOrderProgress1 { get { return ResourceManager.GetString("DownloadAllOrderProgress1", resourceCulture); } }
        internal static string ErrorMessageForDataEmptyValue { get { return ResourceManager.GetString("ErrorMessageForDataEmptyValue", resourceCulture); } }
        internal static string ExtensionOptions { get { return ResourceManager.GetString("ExtensionOptions", resourceCulture); } }
        internal static string GetPackageErrorMessage { get { return ResourceManager.GetString("GetPackageErrorMessage", resourceCulture); } }
        internal static string InputError { get { return ResourceManager.GetString("InputError", resourceCulture); } }
        internal static string InputFormatError { get { return ResourceManager.GetString("InputFormatError", resourceCulture); } }
        internal static string InputPackageIDError { get { return ResourceManager.GetString("InputPackageIDError", resourceCulture); } }
        internal static string InputSizeError { get { return ResourceManager.GetString("InputSizeError", resourceCulture); } }
        internal static string IsCloseWindow { get { return ResourceManager.GetString("IsCloseWindow", resourceCulture); } }
        internal static string IsConver { get { return ResourceManager.GetString("IsConver", resourceCulture); } }
        internal static string IsRefreshPackageCode { get { return ResourceManager.GetString("IsRefreshPackageCode", resourceCulture); } }
        internal static string LeastSelectedItem { get { return ResourceManager.GetString("LeastSelectedItem", resourceCulture); } }
        internal static string LoadingData { get { return ResourceManager.GetString("LoadingData", resourceCulture); } }
        internal static string LoadingTrackInfoMessage { get { return ResourceManager.GetString("LoadingTrackInfoMessage", resourceCulture); } }
        internal static string LoadPrintOrderData { get { return ResourceManager.GetString("LoadPrintOrderData", resourceCulture); } }
        internal static string LoginTitle { get { return ResourceManager.GetString("LoginTitle", resourceCulture); } }
        internal static string LogisticsIsNotConsistentConfirm { get { return ResourceManager.GetString("LogisticsIsNotConsistentConfirm", resourceCulture); } }
        internal static string ModifyBatch { get { return ResourceManager.GetString("ModifyBatch", resourceCulture); } }
        internal static string ModifyInventorySuccess { get { return ResourceManager.GetString("ModifyInventorySuccess", resourceCulture); } }
        internal static string MustSelectedOrdersType { get { return ResourceManager.GetString("MustSelectedOrdersType", resourceCulture); } }
        internal static string MustSelectedShippingType { get { return ResourceManager.GetString("MustSelectedShippingType", resourceCulture); } }
        internal static string NoCustom { get { return ResourceManager.GetString("NoCustom", resourceCulture); } }
        internal static string NoGetMoreWishTicket { get { return ResourceManager.GetString("NoGetMoreWishTicket", resourceCulture); } }
        internal static string NoOnlineProduct { get { return ResourceManager.GetString("NoOnlineProduct", resourceCulture); } }
        internal static string NoSelectOption { get { return ResourceManager.GetString("NoSelectOption", resourceCulture); } }
        internal static string NotBindingAilShop { get { return ResourceManager.GetString("NotBindingAilShop", resourceCulture); } }
        internal static string NotSelectedToProduct { get { return ResourceManager.GetString("NotSelectedToProduct", resourceCulture); } }
        internal static string NotShutWindow { get { return ResourceManager.GetString("NotShutWindow", resourceCulture); } }
        internal static string OnlineSKUNotDeleted { get { return ResourceManager.GetString("OnlineSKUNotDeleted", resourceCulture); } }
        internal static string PackageCodeColumnNotNull { get { return ResourceManager.GetString("PackageCodeColumnNotNull", resourceCulture); } }
        internal static string PleaseBePatient { get { return ResourceManager.GetString("PleaseBePatient", resourceCulture); } }
        internal static string PleaseInputPackageID { get { return ResourceManager.GetString("PleaseInputPackageID", resourceCulture); } }
        internal static string PleaseInputSippingType { get { return ResourceManager.GetString("PleaseInputSippingType", resourceCulture); } }
        internal static string PleaseSelectPackage { get { return ResourceManager.GetString("PleaseSelectPackage", resourceCulture); } }
        internal static string PleaseSelectShop { get { return ResourceManager.GetString("PleaseSelectShop", resourceCulture); } }
        internal static string ProductImagesRange { get { return ResourceManager.GetString("ProductImagesRange", resourceCulture); } }
        internal static string productName { get { return ResourceManager.GetString("productName", resourceCulture); } }
        internal static string productQuantity { get { return ResourceManager.GetString("productQuantity", resourceCulture); } }
        internal static string productType { get { return ResourceManager.GetString("productType", resourceCulture); } }
        internal static string PublishedAttrNotDeleted { get { return ResourceManager.GetString("PublishedAttrNotDeleted", resourceCulture); } }
        internal static string ReplyContentNull { get { return ResourceManager.GetString("ReplyContentNull", resourceCulture); } }
        internal static string ReplyTicketSuccess { get { return ResourceManager.GetString("ReplyTicketSuccess", resourceCulture); } }
        internal static string ReplyTicketThanLength { get { return ResourceManager.GetString("ReplyTicketThanLength", resourceCulture); } }
        internal static string SaveDraftSuccess { get { return ResourceManager.GetString("SaveDraftSuccess", resourceCulture); } }
        internal static string SaveModifiedSuccess { get { return ResourceManager.GetString("SaveModifiedSuccess", resourceCulture); } }
        internal static string SaveNewSuccess { get { return ResourceManager.GetString("SaveNewSuccess", resourceCulture); } }
        internal static string SaveSaveAsSuccess { get { return ResourceManager.GetString("SaveSaveAsSuccess", resourceCulture); } }
        internal static string SaveSuccess { get { return ResourceManager.GetString("SaveSuccess", resourceCulture); } }
        internal static string SelectedShop { get { return ResourceManager.GetString("SelectedShop", resourceCulture); } }
        internal static string ShopInteraction { get { return ResourceManager.GetString("ShopInteraction", resourceCulture); } }
        internal static string ShrinkageOptions { get { return ResourceManager.GetString("ShrinkageOptions", resourceCulture); } }
        internal static string sku { get { return ResourceManager.GetString("sku", resourceCulture); } }
        internal static string SKURepeat { get { return ResourceManager.GetString("SKURepeat", resourceCulture); } }
        internal static string SKURepeat1 { get { return ResourceManager.GetString("SKURepeat1", resourceCulture); } }
        internal static string SuccessAssociated { get { return ResourceManager.GetString("SuccessAssociated", resourceCulture); } }
        internal static string SumbitSendWish { get { return ResourceManager.GetString("SumbitSendWish", resourceCulture); } }
        internal static string SureDelete { get { return ResourceManager.GetString("SureDelete", resourceCulture); } }
        internal static string TrackingNumberColumnNotNull { get { return ResourceManager.GetString("TrackingNumberColumnNotNull", resourceCulture); } }
        internal static string UnableExport { get { return ResourceManager.GetString("UnableExport", resourceCulture); } }
        internal static string WaitingUpdateMarkMessage { get { return ResourceManager.GetString("WaitingUpdateMarkMessage", resourceCulture); } }
        internal static string WaitUpdatePackage { get { return ResourceManager.GetString("WaitUpdatePackage", resourceCulture); } }
        internal static string WhetherCovered { get { return ResourceManager.GetString("WhetherCovered", resourceCulture); } }
        internal static string WhoIsPublished { get { return ResourceManager.GetString("WhoIsPublished", resourceCulture); } }
        internal static string WindowTitleFormat { get { return ResourceManager.GetString("WindowTitleFormat", resourceCulture); } }
        internal static string WishDeleteSelectedVariant { get { return ResourceManager.GetString("WishDeleteSelectedVariant", resourceCulture); } }
        internal static string WishShopTheOnly { get { return ResourceManager.GetString("WishShopTheOnly", resourceCulture); } }
    }
}
