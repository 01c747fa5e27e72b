/*
 * Lets the batch editor replace a product's MainImage through one shop-aware processor built from
 * the shop passed at construction.
 */
using JSON.GTA.Entity;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
    class MainImgModel : SimpleModelBase<string> {
        public MainImgModel(ONLINE_SHOP currentShop) {
            this._currentShop = currentShop;
        }
        public override string Title {
            get {
                return WishLang.MainImgModel;
            }
        }
        private ONLINE_SHOP _currentShop;
        /// <summary>
        /// Runs lazily on the first access to Processors, after the constructor has stored
        /// _currentShop, so the processor receives the shop even though the field is declared
        /// further down.
        /// </summary>
        protected override IProcessor[] GenProcessors() {
            return new IProcessor[]{
                new ReplaceMainImageProcessor(_currentShop)
            };
        }

        protected override string GetValue(WishProduct product) {
            return product.MainImage;
        }

        protected override void SetValue(ref WishProduct product, string value) {
            product.MainImage = value;
        }
    }
}
