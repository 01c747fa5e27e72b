/*
 * Maps the product's ParentSku to the text processors, but writes it back only for products whose
 * ProductID is null, empty or whitespace.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    class MainSkuModel : TextModelBase {
        public override string Title {
            get {
                return WishLang.MainSku;
            }
        }

        protected override string GetValue(WishProduct product) {
            return product.ParentSku;
        }

        protected override void SetValue(ref WishProduct product, string value) {
            // Otherwise the processed value is dropped and ParentSku stays unchanged.
            if (string.IsNullOrWhiteSpace(product.ProductID)) {
                product.ParentSku = value;
            }
        }
    }
}
