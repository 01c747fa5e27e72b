/*
 * Builds a default SKU format from the product's variation attribute names. Perform then fills
 * each variation's SKU by replacing every [name] placeholder with that variation's value.
 */
using System.Linq;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.SKUControl
{
    /// <summary>
    /// 自动生成SKU的格式："Code-[颜色]-[尺码]"，确定时每个多属性组合的 [属性名] 换成它的值
    /// </summary>
    public class AutoBuildSkuCodeViewModel : NotifyPropertyBase
    {
        private readonly EbayItemBusinessProduct _product;
        private string _buildFormat;

        public AutoBuildSkuCodeViewModel(EbayItemBusinessProduct product)
        {
            _product = product;
            // For attributes Color and Size this gives "Code-[Color]-[Size]". With no attributes
            // the format is just "Code".
            var names = (product.VariationSpecificsSet ?? new EbayItemAttr[0]).Select(attr => "-[" + attr.Name + "]");
            _buildFormat = "Code" + string.Concat(names);
        }

        public string BuildFormat
        {
            get { return _buildFormat; }
            set { _buildFormat = value; OnPropertyChanged("BuildFormat"); }
        }

        /// <summary>
        /// 写每个多属性组合的 SKU
        /// </summary>
        public void Perform()
        {
            foreach (var variation in _product.Variation ?? new EbayItemVariation[0])
            {
                // Each variation starts again from the unfilled format, and any existing SKU is
                // overwritten.
                var sku = BuildFormat;
                foreach (var specific in variation.VariationSpecifics ?? new EbayItemAttr[0])
                    if (specific.Value != null && specific.Value.Length > 0)
                        sku = sku.Replace("[" + specific.Name + "]", specific.Value[0]);
                variation.SKU = sku;
            }
        }
    }
}
