/*
 * Binds the product Name to the text processors. With IsMultiline left false, titles get the
 * single-line list, including the five case-change modes.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 标题
    /// </summary>
    internal class TitleModel : TextModelBase
    {
        public override string Title
        {
            get { return WishLang.Title; }
        }

        protected override string GetValue(WishProduct product)
        {
            return product.Name;
        }

        protected override void SetValue(ref WishProduct product, string value)
        {
            product.Name = value;
        }
    }
}
