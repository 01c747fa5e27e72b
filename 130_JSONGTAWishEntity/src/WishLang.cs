/*
 * Exposes localized strings from the WishLang resource in this assembly as static properties, and
 * each property looks up the key equal to its own name. One ResourceManager is created on first
 * access and reused by every property, including the Errors class, which reads another key through
 * it. Lookups go through ResourceManager.GetString, so the text follows the current UI culture,
 * and a key missing from the resources yields null rather than an exception.
 */
namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 实体校验提示的资源（WishLang.resx）
    /// </summary>
    public static class WishLang
    {
        /// <summary>
        /// Cached manager. It stays null until the first property read.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Internal, so that Errors in this assembly shares the same manager. The null check is not
        /// locked, so concurrent first reads may each build a manager over the same resources, and
        /// the last one assigned is kept.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The base name must match the namespace-qualified name of the embedded resource.
                // Otherwise every lookup throws MissingManifestResourceException instead of
                // returning text.
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Wish.Entity.WishLang", typeof(WishLang).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Each property reads the resource at call time and does not cache the string, so a change
        /// of UI culture takes effect on the next read.
        /// </summary>
        public static string CountryNotNull { get { return ResourceManager.GetString("CountryNotNull"); } }
        public static string DescriptionLength { get { return ResourceManager.GetString("DescriptionLength"); } }
        public static string DescriptionNotNull { get { return ResourceManager.GetString("DescriptionNotNull"); } }
        public static string MainImageNotNull { get { return ResourceManager.GetString("MainImageNotNull"); } }
        public static string NameLength { get { return ResourceManager.GetString("NameLength"); } }
        public static string NameNotNull { get { return ResourceManager.GetString("NameNotNull"); } }
        public static string ShopNameLength { get { return ResourceManager.GetString("ShopNameLength"); } }
        public static string ShopNameNotNull { get { return ResourceManager.GetString("ShopNameNotNull"); } }
        public static string ShopNotNull { get { return ResourceManager.GetString("ShopNotNull"); } }
        /// <summary>
        /// Property names double as resource keys. Renaming a property without renaming its
        /// resource entry makes it return null.
        /// </summary>
        public static string AdditionalImg { get { return ResourceManager.GetString("AdditionalImg"); } }
        public static string Brand { get { return ResourceManager.GetString("Brand"); } }
        /// <summary>
        /// These two properties, like the rest, return the raw resource text. Any placeholders in
        /// it are left for the caller to format.
        /// </summary>
        public static string ConfirmIsAddActionItemMessage { get { return ResourceManager.GetString("ConfirmIsAddActionItemMessage"); } }
        public static string ConfirmIsSaveActionItemMessage { get { return ResourceManager.GetString("ConfirmIsSaveActionItemMessage"); } }
        public static string Describe { get { return ResourceManager.GetString("Describe"); } }
        public static string InputError { get { return ResourceManager.GetString("InputError"); } }
        public static string InputFormatError { get { return ResourceManager.GetString("InputFormatError"); } }
        public static string InputSizeError { get { return ResourceManager.GetString("InputSizeError"); } }
        public static string Keyword { get { return ResourceManager.GetString("Keyword"); } }
        public static string LeastSelectedItem { get { return ResourceManager.GetString("LeastSelectedItem"); } }
        public static string LoadingData { get { return ResourceManager.GetString("LoadingData"); } }
        public static string MainImgModel { get { return ResourceManager.GetString("MainImgModel"); } }
        public static string MainSku { get { return ResourceManager.GetString("MainSku"); } }
        public static string Msrp { get { return ResourceManager.GetString("Msrp"); } }
        public static string NoActionItemsOrNoSelectProductMessage { get { return ResourceManager.GetString("NoActionItemsOrNoSelectProductMessage"); } }
        public static string NoCustom { get { return ResourceManager.GetString("NoCustom"); } }
        public static string NoOnlineProduct { get { return ResourceManager.GetString("NoOnlineProduct"); } }
        public static string Number { get { return ResourceManager.GetString("Number"); } }
        public static string PleaseSelectShop { get { return ResourceManager.GetString("PleaseSelectShop"); } }
        public static string Price { get { return ResourceManager.GetString("Price"); } }
        public static string ProductEnabled { get { return ResourceManager.GetString("ProductEnabled"); } }
        public static string SKURepeat { get { return ResourceManager.GetString("SKURepeat"); } }
        public static string SaveDraftSuccess { get { return ResourceManager.GetString("SaveDraftSuccess"); } }
        public static string SaveModifiedSuccess { get { return ResourceManager.GetString("SaveModifiedSuccess"); } }
        public static string SaveNewSuccess { get { return ResourceManager.GetString("SaveNewSuccess"); } }
        public static string SaveSaveAsSuccess { get { return ResourceManager.GetString("SaveSaveAsSuccess"); } }
        public static string ShippingCost { get { return ResourceManager.GetString("ShippingCost"); } }
        public static string ShippingMaxTime { get { return ResourceManager.GetString("ShippingMaxTime"); } }
        public static string ShippingMinTime { get { return ResourceManager.GetString("ShippingMinTime"); } }
        public static string ShopInteraction { get { return ResourceManager.GetString("ShopInteraction"); } }
        public static string SureDelete { get { return ResourceManager.GetString("SureDelete"); } }
        public static string Title { get { return ResourceManager.GetString("Title"); } }
        public static string VariantsSku { get { return ResourceManager.GetString("VariantsSku"); } }
        public static string WaitUpdatePackage { get { return ResourceManager.GetString("WaitUpdatePackage"); } }
    }

    /// <summary>
    /// The module's error texts (WishLang.resx).
    /// </summary>
    public static class Errors
    {
        public static string CheckedOperationStatus { get { return WishLang.ResourceManager.GetString("CheckedOperationStatus"); } }
    }
}
