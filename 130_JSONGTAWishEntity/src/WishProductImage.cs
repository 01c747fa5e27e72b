/*
 * Represents one product image with its watermark and white-background flags and the variant SKUs
 * that use it. The ImageUri setter raises PropertyChanged and then calls the virtual
 * OnImageUriChanged with the previous value, which ProductImageModel overrides to report edits.
 * Copy and the two Create factories build new instances, and Copy gives the SKU list its own
 * storage.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 产品图片（主图、附图），可关联使用它的变体SKU
    /// </summary>
    public class WishProductImage : NotifyPropertyBase
    {
        private string _imageUri;
        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageUri
        {
            get { return _imageUri; }
            set
            {
                if (_imageUri != value)
                {
                    // The old value is captured before the field is overwritten, so the hook sees
                    // what was replaced. PropertyChanged fires first, then the hook.
                    string old = _imageUri;
                    _imageUri = value;
                    OnPropertyChanged("ImageUri");
                    OnImageUriChanged(old);
                }
            }
        }

        private bool _isWatermark;
        /// <summary>
        /// 是否加水印
        /// </summary>
        public bool IsWatermark
        {
            get { return _isWatermark; }
            set { if (_isWatermark != value) { _isWatermark = value; OnPropertyChanged("IsWatermark"); } }
        }

        private bool _isCleanImage;
        /// <summary>
        /// 是否白底图
        /// </summary>
        public bool IsCleanImage
        {
            get { return _isCleanImage; }
            set { if (_isCleanImage != value) { _isCleanImage = value; OnPropertyChanged("IsCleanImage"); } }
        }

        private List<string> _variationSkus;
        /// <summary>
        /// 使用此图片的变体SKU
        /// </summary>
        public List<string> VariationSkus
        {
            get { return _variationSkus; }
            // Reference comparison: adding to or removing from the existing list raises no event.
            // Only assigning another list does.
            set { if (_variationSkus != value) { _variationSkus = value; OnPropertyChanged("VariationSkus"); } }
        }

        /// <summary>
        /// Does nothing by default. It is called only when ImageUri actually changes.
        /// </summary>
        protected virtual void OnImageUriChanged(string oldUri)
        {
        }

        public WishProductImage Copy()
        {
            // Only the base fields are copied. On a subclass instance reached through a base
            // reference, this returns a plain WishProductImage.
            return new WishProductImage
            {
                ImageUri = ImageUri,
                IsWatermark = IsWatermark,
                IsCleanImage = IsCleanImage,
                VariationSkus = VariationSkus == null ? null : new List<string>(VariationSkus)
            };
        }

        public static WishProductImage Create(string imageUri)
        {
            return new WishProductImage { ImageUri = imageUri };
        }

        public static WishProductImage[] Create(IEnumerable<string> imageUris)
        {
            // Null input gives an empty array. Each string, null included, becomes one image with
            // that URI, in input order.
            return imageUris == null ? new WishProductImage[0] : imageUris.Select(Create).ToArray();
        }

        public override string ToString()
        {
            // Returns null when no URI has been set.
            return ImageUri;
        }
    }
}
