/*
 * Exposes a product's extra images as a string array for batch editing, splitting the
 * pipe-delimited ExtraImage text when reading and joining it back when writing. The shop given to
 * the constructor is passed to the three shop-aware image processors when the processor list is
 * first built.
 */
using JSON.GTA.Entity;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;
using System;

namespace JSON.GTA.Wish.BatchEdit.Model {
    class AdditionalImgModel : SimpleModelBase<string[]> {
        private ONLINE_SHOP _currentShop;
        public AdditionalImgModel(ONLINE_SHOP currentShop) {
            this._currentShop = currentShop;
        }

        public override string Title {
            get {
                return WishLang.AdditionalImg;
            }
        }

        protected override IProcessor[] GenProcessors() {
            return new IProcessor[]{
                new AddImageProcessor(_currentShop),
                new ReplaceAdditionalImagesProcessor(_currentShop),
                new DeleteAdditionalImagesProcessor(_currentShop),
                new BatchDeleteAdditionalImagesProcessor()
            };
        }

        /// <summary>
        /// For example "a.jpg||b.jpg" yields two entries because empty pieces are dropped, and a
        /// null ExtraImage yields null.
        /// </summary>
        protected override string[] GetValue(WishProduct product) {
            if (product.ExtraImage!=null) {
                return product.ExtraImage.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            }
            return null;
        }

        protected override void SetValue(ref WishProduct product,string[] value) {
            // A null result leaves ExtraImage as it was, while an empty array is joined into an
            // empty string.
            if (value!=null) {
                product.ExtraImage = string.Join("|", value);
            }
        }
    }
}
