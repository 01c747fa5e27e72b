/*
 * Lets the batch editor switch a product's IsEnable flag through a single ProductEnabledProcessor,
 * reading and writing the flag directly.
 */
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    class ProductEnabledModel : SimpleModelBase<bool> {
        public override string Title {
            get {
                return WishLang.ProductEnabled;
            }
        }

        /// <summary>
        /// With only one processor, SelectedProcessorIndex must stay 0; any other index throws in
        /// ModelBase.GetSelectedProcessor.
        /// </summary>
        protected override IProcessor[] GenProcessors() {
            return new IProcessor[]{
                new ProductEnabledProcessor()
            };
        }

        protected override bool GetValue(WishProduct product) {
            return product.IsEnable;
        }

        protected override void SetValue(ref WishProduct product, bool value) {
            product.IsEnable = value;
        }
    }
}
