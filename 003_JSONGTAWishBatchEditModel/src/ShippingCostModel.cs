/*
 * Applies a numeric processor to every variant's ShippingCost, using the shared number processors
 * with 2 decimals.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    /// <summary>
    /// 产品邮资修改模型
    /// </summary>
    class ShippingCostModel : ModelBase<WishProductVariants[], double> {
        public override string Title {
            get {
                return WishLang.ShippingCost;
            }
        }

        protected override IProcessor[] GenProcessors() {
            return NumberModelBase.CreateNumberProecssors(2);
        }


        protected override WishProductVariants[] Process(WishProductVariants[] value, IProcessor processor, object argument) {
            foreach (var v in value) {
                // Each variant's ShippingCost is replaced by the processor result and flagged with
                // IsUpdateVariants; the loop changes the variants in place, then returns the same
                // array for SetValue to store.
                v.ShippingCost = processor.Process(v.ShippingCost, argument);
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
