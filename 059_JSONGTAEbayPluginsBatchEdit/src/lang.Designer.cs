using System.Globalization;
using System.Resources;

namespace JSON.GTA.Ebay.Plugins.BatchEdit
{
    /// <summary>
    /// Texts of the batch-edit window, its models and processors (src/lang.resx).
    /// </summary>
    internal class lang
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JSON.GTA.Ebay.Plugins.BatchEdit.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string AlterChargeService
        {
            get { return ResourceManager.GetString("AlterChargeService", Culture); }
        }

        internal static string AlterCustomPropertiesProcessor
        {
            get { return ResourceManager.GetString("AlterCustomPropertiesProcessor", Culture); }
        }

        internal static string AlterCustomPropertiesProcessorInfoFormat
        {
            get { return ResourceManager.GetString("AlterCustomPropertiesProcessorInfoFormat", Culture); }
        }

        internal static string AlterEbayStoreProcessorTitle
        {
            get { return ResourceManager.GetString("AlterEbayStoreProcessorTitle", Culture); }
        }

        internal static string AlterProductCategoryProcessor
        {
            get { return ResourceManager.GetString("AlterProductCategoryProcessor", Culture); }
        }

        internal static string AlterProductPropertiesProcessorTitle
        {
            get { return ResourceManager.GetString("AlterProductPropertiesProcessorTitle", Culture); }
        }

        internal static string AlterReservationProcessor
        {
            get { return ResourceManager.GetString("AlterReservationProcessor", Culture); }
        }

        internal static string AlterReturnProductProcessorTitle
        {
            get { return ResourceManager.GetString("AlterReturnProductProcessorTitle", Culture); }
        }

        internal static string AlterTermsPaymentProcessorTitle
        {
            get { return ResourceManager.GetString("AlterTermsPaymentProcessorTitle", Culture); }
        }

        internal static string CancelReservation
        {
            get { return ResourceManager.GetString("CancelReservation", Culture); }
        }

        internal static string ChargeService
        {
            get { return ResourceManager.GetString("ChargeService", Culture); }
        }

        internal static string ConfirmClearAllActionItem
        {
            get { return ResourceManager.GetString("ConfirmClearAllActionItem", Culture); }
        }

        internal static string CustomProperties
        {
            get { return ResourceManager.GetString("CustomProperties", Culture); }
        }

        internal static string DeliveryTime
        {
            get { return ResourceManager.GetString("DeliveryTime", Culture); }
        }

        internal static string Detail
        {
            get { return ResourceManager.GetString("Detail", Culture); }
        }

        internal static string DetailForImage
        {
            get { return ResourceManager.GetString("DetailForImage", Culture); }
        }

        internal static string EAN
        {
            get { return ResourceManager.GetString("EAN", Culture); }
        }

        internal static string EbayStore
        {
            get { return ResourceManager.GetString("EbayStore", Culture); }
        }

        internal static string EbayStore2
        {
            get { return ResourceManager.GetString("EbayStore2", Culture); }
        }

        internal static string EmptyValueMessage
        {
            get { return ResourceManager.GetString("EmptyValueMessage", Culture); }
        }

        internal static string ISBN
        {
            get { return ResourceManager.GetString("ISBN", Culture); }
        }

        internal static string Images
        {
            get { return ResourceManager.GetString("Images", Culture); }
        }

        internal static string InvalidValueMessage
        {
            get { return ResourceManager.GetString("InvalidValueMessage", Culture); }
        }

        internal static string LoadData
        {
            get { return ResourceManager.GetString("LoadData", Culture); }
        }

        internal static string LotNum
        {
            get { return ResourceManager.GetString("LotNum", Culture); }
        }

        internal static string ModifyPublishedSite
        {
            get { return ResourceManager.GetString("ModifyPublishedSite", Culture); }
        }

        internal static string NoActionItemsOrNoSelectProductMessage
        {
            get { return ResourceManager.GetString("NoActionItemsOrNoSelectProductMessage", Culture); }
        }

        internal static string PackageHigh
        {
            get { return ResourceManager.GetString("PackageHigh", Culture); }
        }

        internal static string PackageLength
        {
            get { return ResourceManager.GetString("PackageLength", Culture); }
        }

        internal static string PackageWide
        {
            get { return ResourceManager.GetString("PackageWide", Culture); }
        }

        internal static string PayPalEmailAddressNotNull
        {
            get { return ResourceManager.GetString("PayPalEmailAddressNotNull", Culture); }
        }

        internal static string ProcessorBehindAddTextTitle
        {
            get { return ResourceManager.GetString("ProcessorBehindAddTextTitle", Culture); }
        }

        internal static string ProcessorFrontAddTextTitle
        {
            get { return ResourceManager.GetString("ProcessorFrontAddTextTitle", Culture); }
        }

        internal static string ProductCategories
        {
            get { return ResourceManager.GetString("ProductCategories", Culture); }
        }

        internal static string ProductPrice
        {
            get { return ResourceManager.GetString("ProductPrice", Culture); }
        }

        internal static string ProductProperties
        {
            get { return ResourceManager.GetString("ProductProperties", Culture); }
        }

        internal static string ProductQuantity
        {
            get { return ResourceManager.GetString("ProductQuantity", Culture); }
        }

        internal static string PublishedSite
        {
            get { return ResourceManager.GetString("PublishedSite", Culture); }
        }

        internal static string RemoveCustomPropertiesProcessor
        {
            get { return ResourceManager.GetString("RemoveCustomPropertiesProcessor", Culture); }
        }

        internal static string RemoveImagesProcessorTitle
        {
            get { return ResourceManager.GetString("RemoveImagesProcessorTitle", Culture); }
        }

        internal static string ReplaceImageInDetailProcessorTitle
        {
            get { return ResourceManager.GetString("ReplaceImageInDetailProcessorTitle", Culture); }
        }

        internal static string Reservation
        {
            get { return ResourceManager.GetString("Reservation", Culture); }
        }

        internal static string ReturnProduct
        {
            get { return ResourceManager.GetString("ReturnProduct", Culture); }
        }

        internal static string ShippingTitle
        {
            get { return ResourceManager.GetString("ShippingTitle", Culture); }
        }

        internal static string SiteOrClassificationError
        {
            get { return ResourceManager.GetString("SiteOrClassificationError", Culture); }
        }

        internal static string SkuCode
        {
            get { return ResourceManager.GetString("SkuCode", Culture); }
        }

        internal static string SubSubject
        {
            get { return ResourceManager.GetString("SubSubject", Culture); }
        }

        internal static string Subject
        {
            get { return ResourceManager.GetString("Subject", Culture); }
        }

        internal static string TermsPaymentTitle
        {
            get { return ResourceManager.GetString("TermsPaymentTitle", Culture); }
        }

        internal static string UPC
        {
            get { return ResourceManager.GetString("UPC", Culture); }
        }

        internal static string UseTemplate
        {
            get { return ResourceManager.GetString("UseTemplate", Culture); }
        }
    }
}

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// The plug-in's processors name these texts as JSON.GTA.Ebay.Entity.lang; they stand in the same src/lang.resx.
    /// </summary>
    internal class lang
    {
        private static ResourceManager ResourceManager { get { return JSON.GTA.Ebay.Plugins.BatchEdit.lang.ResourceManager; } }

        private static CultureInfo Culture { get { return JSON.GTA.Ebay.Plugins.BatchEdit.lang.Culture; } }

        internal static string AddCustomPropertiesProcessor
        {
            get { return ResourceManager.GetString("AddCustomPropertiesProcessor", Culture); }
        }

        internal static string AddImageProcessor
        {
            get { return ResourceManager.GetString("AddImageProcessor", Culture); }
        }

        internal static string BehindAddImageInDetailProcessorTitle
        {
            get { return ResourceManager.GetString("BehindAddImageInDetailProcessorTitle", Culture); }
        }

        internal static string FrontAddImageInDetailProcessorTitle
        {
            get { return ResourceManager.GetString("FrontAddImageInDetailProcessorTitle", Culture); }
        }

        internal static string ProcessorReplaceAllTextTitle
        {
            get { return ResourceManager.GetString("ProcessorReplaceAllTextTitle", Culture); }
        }

        internal static string RemoveImageInDetailProcessorTitle
        {
            get { return ResourceManager.GetString("RemoveImageInDetailProcessorTitle", Culture); }
        }

        internal static string SkuCode
        {
            get { return ResourceManager.GetString("SkuCode", Culture); }
        }

        internal static string Subject
        {
            get { return ResourceManager.GetString("Subject", Culture); }
        }
    }
}
