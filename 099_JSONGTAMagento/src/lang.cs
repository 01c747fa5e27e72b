/*
 * Typed access to the module's localized strings. Each property looks up its key in a
 * ResourceManager that is created on first use. The text therefore follows the current UI culture
 * at the moment it is read, not when the class loads.
 */
namespace JSON.GTA.Magento
{
    using System.Resources;

    /// <summary>
    /// Magento 模块的本地化字符串（lang.resx）
    /// </summary>
    internal class lang
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// The manager is created once and cached in resourceMan; later reads return the same
        /// instance.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the embedded resource name of lang.resx in this
                    // assembly; otherwise ResourceManager throws MissingManifestResourceException
                    // on the first lookup.
                    resourceMan = new ResourceManager("JSON.GTA.Magento.lang", typeof(lang).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ConfirmIsCoverProductMessage
        {
            // Each key string must equal the resource entry name exactly; a key missing from every
            // culture makes GetString return null.
            get { return ResourceManager.GetString("ConfirmIsCoverProductMessage"); }
        }

        internal static string ConfirmDownloadSelecteProduct
        {
            get { return ResourceManager.GetString("ConfirmDownloadSelecteProduct"); }
        }

        internal static string ConfirmDeleteSelectedProduct
        {
            get { return ResourceManager.GetString("ConfirmDeleteSelectedProduct"); }
        }

        internal static string NoSelectProductMessage
        {
            get { return ResourceManager.GetString("NoSelectProductMessage"); }
        }

        internal static string ConfirmPublishSelectedProduct
        {
            get { return ResourceManager.GetString("ConfirmPublishSelectedProduct"); }
        }

        internal static string ConfirmRestoreSelectedProduct
        {
            get { return ResourceManager.GetString("ConfirmRestoreSelectedProduct"); }
        }

        internal static string ShopUriEmpty
        {
            get { return ResourceManager.GetString("ShopUriEmpty"); }
        }

        internal static string ShopLoginNameRequrire
        {
            get { return ResourceManager.GetString("ShopLoginNameRequrire"); }
        }

        internal static string ShopLoginPasswordRequire
        {
            get { return ResourceManager.GetString("ShopLoginPasswordRequire"); }
        }

        internal static string AllProductProcessSuccess
        {
            get { return ResourceManager.GetString("AllProductProcessSuccess"); }
        }

        internal static string ProcessCompleteButError
        {
            get { return ResourceManager.GetString("ProcessCompleteButError"); }
        }

        internal static string InvalidShopMessage
        {
            get { return ResourceManager.GetString("InvalidShopMessage"); }
        }

        internal static string ShippingWarningMessageFormat
        {
            get { return ResourceManager.GetString("ShippingWarningMessageFormat"); }
        }

        internal static string RequiredFieldsNotFilledIn
        {
            get { return ResourceManager.GetString("RequiredFieldsNotFilledIn"); }
        }

        internal static string InvoiceQuantityNotEmpty
        {
            get { return ResourceManager.GetString("InvoiceQuantityNotEmpty"); }
        }

        /// <summary>
        /// OrderManage.Run shows this text when no order is selected.
        /// </summary>
        internal static string NoSelectOrderMessage
        {
            get { return ResourceManager.GetString("NoSelectOrderMessage"); }
        }
    }
}
