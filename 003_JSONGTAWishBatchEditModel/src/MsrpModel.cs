/*
 * Applies a numeric processor to the Msrp of every variant of a product, using the shared number
 * processors with 2 decimals.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    class MsrpModel : ModelBase<WishProductVariants[], double> {
        public override string Title {
            get {
                return WishLang.Msrp;
            }
        }

        protected override IProcessor[] GenProcessors() {
            return NumberModelBase.CreateNumberProecssors(2);
        }

        protected override WishProductVariants[] Process(WishProductVariants[] value, IProcessor processor, object argument) {
            foreach (var v in value) {
                // A null Msrp is treated as 0 before processing, each variant is flagged with
                // IsUpdateVariants, and the same array is returned and stored back.
                v.Msrp = processor.Process(v.Msrp??0d, argument);
                v.IsUpdateVariants = true;
            }
            return value;
        }
        protected override WishProductVariants[] GetValue(WishProduct product) {
            return product.Variants;
        }

        protected override void SetValue(ref WishProduct product, WishProductVariants[] value) {
            product.Variants = value;
        }
    }
}
