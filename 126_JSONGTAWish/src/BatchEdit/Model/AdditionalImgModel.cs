/*
 * Lets batch edit work on a product's extra images as an array of image URIs. It offers four image
 * processors, and three of them are given the shop passed to the constructor.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;
using System.Linq;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 附加图
    /// </summary>
    internal class AdditionalImgModel : SimpleModelBase<string[]>
    {
        public AdditionalImgModel(OnlineShop currentShop)
        {
            _currentShop = currentShop;
        }
        private OnlineShop _currentShop;

        public override string Title
        {
            get { return WishLang.AdditionalImg; }
        }
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
                {
 new AddImageProcessor(_currentShop),
new ReplaceAdditionalImagesProcessor(_currentShop),
 new DeleteAdditionalImagesProcessor(_currentShop) ,
  new BatchDeleteAdditionalImagesProcessor()
                };

        }

        /// <summary>
        /// Projects each extra image to its ImageUri, keeping their order. With no ExtraImage list
        /// it returns null, and that null is what the processor receives.
        /// </summary>
        protected override string[] GetValue(WishProduct product)
        {
            if (product.ExtraImage != null)
            {
                return product.ExtraImage.Select(m => m.ImageUri).ToArray();
            }
            else return null;
        }

        /// <summary>
        /// A null result leaves the existing extra images untouched. Any other array replaces all
        /// of them with new image entries built from the URIs.
        /// </summary>
        protected override void SetValue(ref WishProduct product, string[] value)
        {
            if (value != null)
            {
                product.ExtraImage = Entity.WishProductImage.Create(value);
            }
         
        }
    }
}
