/*
 * Translates the whole loaded product. It returns when Value is null; otherwise it calls
 * Traslateec, using advanced mode only when language is exactly "High".
 */
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductViewModel
    {
        /// <summary>
        /// 全部翻译：标题等产品文字和每个语种的详描一起翻译（编辑器的“全部翻译”链接；Tag "High" 为高级翻译）
        /// </summary>
        public void TranslateAll(string language)
        {
            AliProduct product = this.Value;
            if (product == null)
            {
                return;
            }
            Traslateec(product, language == "High");
        }
    }
}
