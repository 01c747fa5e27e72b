/*
 * Lets the batch editor change a product's Brand text through a single ModifyBrandProcessor,
 * reading and writing the Brand property directly.
 */
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    class BrandModel : SimpleModelBase<string> {
        public override string Title {
            get {
                return WishLang.Brand;
            }
        }

        /// <summary>
        /// There is only one processor, so index 0 is the only valid selection.
        /// </summary>
        protected override IProcessor[] GenProcessors() {
            return new IProcessor[] {
                new ModifyBrandProcessor()
            };
        }

        protected override string GetValue(WishProduct product) {
            return product.Brand;
        }

        protected override void SetValue(ref WishProduct product, string value) {
            product.Brand = value;
        }
    }
}
