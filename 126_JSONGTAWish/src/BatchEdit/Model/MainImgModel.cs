/*
 * Exposes the main image URI to batch edit through one processor, ReplaceMainImageProcessor, which
 * is given the shop passed to the constructor.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BatchEdit.Processor;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 主图
    /// </summary>
    internal class MainImgModel : SimpleModelBase<string>
    {
        private OnlineShop _currentShop;

        public MainImgModel(OnlineShop currentShop)
        {
            _currentShop = currentShop;
        }
        public override string Title
        {
            get { return WishLang.MainImgModel; }
        }

        protected override IProcessor[] GenProcessors()
        {

            return new IProcessor[]
                {
               
        //替换主图
                  new ReplaceMainImageProcessor(_currentShop)
                };

        }

        /// <summary>
        /// Reads through MainImage, so a product is expected to have a main image set before this
        /// model runs.
        /// </summary>
        protected override string GetValue(WishProduct product)
        {
            return product.MainImage.ImageUri;
        }

        /// <summary>
        /// Null, empty or whitespace results are ignored and the current main image is kept. Any
        /// other value replaces it with a new image built from the URI.
        /// </summary>
        protected override void SetValue(ref WishProduct product, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                product.MainImage = Entity.WishProductImage.Create(value);

            }
        }
    }
}
