/*
 * Applies a numeric processor to each variant's Inventory, using the shared number processors
 * built with 0 decimals.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    /// <summary>
    /// 产品数量修改模型
    /// </summary>
    class NumberModel : ModelBase<WishProductVariants[], double> {
        public override string Title {
            get {
                return WishLang.Number;
            }
        }

        protected override IProcessor[] GenProcessors() {
            return NumberModelBase.CreateNumberProecssors(0);
        }

        protected override WishProductVariants[] Process(WishProductVariants[] value, IProcessor processor, object argument) {
            foreach (var v in value) {
                // The processor result is cast to int before it is stored in Inventory, and every
                // variant handled is flagged with IsUpdateVariants; the same array is returned and
                // stored back through SetValue.
                v.Inventory = (int)processor.Process(v.Inventory, argument);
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
