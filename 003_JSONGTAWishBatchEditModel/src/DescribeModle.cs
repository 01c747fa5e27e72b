/*
 * Binds the product Description to the text processors; IsMultiline is not overridden, so the
 * single-line processor set from TextModelBase applies.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    class DescribeModle : TextModelBase {
        public override string Title {
            get {
                return WishLang.Describe;
            }
        }
        protected override string GetValue(WishProduct product) {
            return product.Description;
        }

        protected override void SetValue(ref WishProduct product, string value) {
            product.Description = value;
        }
    }
}
