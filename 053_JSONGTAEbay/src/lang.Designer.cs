namespace JSON.GTA.Ebay
{
    /// <summary>
    /// 本程序集的文字资源（lang.resx）
    /// </summary>
    public class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Ebay.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string BatchLogisticsCostTitle
        {
            get { return ResourceManager.GetString("BatchLogisticsCostTitle", Culture); }
        }

        public static string BatchLogisticsRemarkTitle
        {
            get { return ResourceManager.GetString("BatchLogisticsRemarkTitle", Culture); }
        }

        public static string BatchLogisticsWeightTitle
        {
            get { return ResourceManager.GetString("BatchLogisticsWeightTitle", Culture); }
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

        public static string ComfirmSelectOrdersSumbitSendOut
        {
            get { return ResourceManager.GetString("ComfirmSelectOrdersSumbitSendOut", Culture); }
        }

        public static string ComfirmSelectPackageSumbitSendOut
        {
            get { return ResourceManager.GetString("ComfirmSelectPackageSumbitSendOut", Culture); }
        }

        public static string ConfirmSelectClearTracking
        {
            get { return ResourceManager.GetString("ConfirmSelectClearTracking", Culture); }
        }

        public static string ConfirmWhetherToOverwriteTheFilled
        {
            get { return ResourceManager.GetString("ConfirmWhetherToOverwriteTheFilled", Culture); }
        }

        public static string DeleteConfirm
        {
            get { return ResourceManager.GetString("DeleteConfirm", Culture); }
        }

        public static string DetermineModify
        {
            get { return ResourceManager.GetString("DetermineModify", Culture); }
        }

        public static string ExtensionOptions
        {
            get { return ResourceManager.GetString("ExtensionOptions", Culture); }
        }

        public static string GetToken
        {
            get { return ResourceManager.GetString("GetToken", Culture); }
        }

        public static string InputNull
        {
            get { return ResourceManager.GetString("InputNull", Culture); }
        }

        public static string IsCover
        {
            get { return ResourceManager.GetString("IsCover", Culture); }
        }

        public static string ModifyTemplate
        {
            get { return ResourceManager.GetString("ModifyTemplate", Culture); }
        }

        public static string MustSelectedShippingType
        {
            get { return ResourceManager.GetString("MustSelectedShippingType", Culture); }
        }

        public static string NoSelectItemsMessage
        {
            get { return ResourceManager.GetString("NoSelectItemsMessage", Culture); }
        }

        public static string OperAuthoriztionFailure
        {
            get { return ResourceManager.GetString("OperAuthoriztionFailure", Culture); }
        }

        public static string OrderDownloadingMessage
        {
            get { return ResourceManager.GetString("OrderDownloadingMessage", Culture); }
        }

        public static string OrderLocalStatusNotNeedChange
        {
            get { return ResourceManager.GetString("OrderLocalStatusNotNeedChange", Culture); }
        }

        public static string OrderSpan
        {
            get { return ResourceManager.GetString("OrderSpan", Culture); }
        }

        public static string PackageCodeColumnNotNull
        {
            get { return ResourceManager.GetString("PackageCodeColumnNotNull", Culture); }
        }

        public static string PayPalNoDefaultValidation
        {
            get { return ResourceManager.GetString("PayPalNoDefaultValidation", Culture); }
        }

        public static string PaypalAddressNull
        {
            get { return ResourceManager.GetString("PaypalAddressNull", Culture); }
        }

        public static string SKUAttrCount
        {
            get { return ResourceManager.GetString("SKUAttrCount", Culture); }
        }

        public static string ShrinkageOptions
        {
            get { return ResourceManager.GetString("ShrinkageOptions", Culture); }
        }

        public static string TrackingNumberColumnNotNull
        {
            get { return ResourceManager.GetString("TrackingNumberColumnNotNull", Culture); }
        }

        public static string WaitingUpdateMarkMessage
        {
            get { return ResourceManager.GetString("WaitingUpdateMarkMessage", Culture); }
        }

        public static string WindowPrompt
        {
            get { return ResourceManager.GetString("WindowPrompt", Culture); }
        }

        public static string DisplayShopNameEmpty
        {
            get { return ResourceManager.GetString("DisplayShopNameEmpty", Culture); }
        }

        public static string DisplayShopNameTooLong
        {
            get { return ResourceManager.GetString("DisplayShopNameTooLong", Culture); }
        }

        public static string RepeatShopNickname
        {
            get { return ResourceManager.GetString("RepeatShopNickname", Culture); }
        }

        public static string ShopOptionTitleFormat
        {
            get { return ResourceManager.GetString("ShopOptionTitleFormat", Culture); }
        }

        public static string UpdateShopNicknameFailure
        {
            get { return ResourceManager.GetString("UpdateShopNicknameFailure", Culture); }
        }
    }
}
