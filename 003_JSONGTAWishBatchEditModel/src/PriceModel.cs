/*
 * Applies a numeric processor to the Price of every variant of a product, using the shared number
 * processors with 2 decimals.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    /// <summary>
    /// 产品价格修改模型
    /// </summary>
    class PriceModel : ModelBase<WishProductVariants[], double> {
        public override string Title {
            get {
                return WishLang.Price;
            }
        }


        protected override IProcessor[] GenProcessors() {
            return NumberModelBase.CreateNumberProecssors(2);
        }

        protected override WishProductVariants[] Process(WishProductVariants[] value, IProcessor processor, object argument) {
            foreach (var v in value) {
                // Price is passed as it is, with no null substitution like the one in the MSRP
                // model, and each variant is flagged with IsUpdateVariants before the same array
                // is returned.
                v.Price = processor.Process(v.Price, argument);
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
