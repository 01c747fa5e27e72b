/*
 * Binds the product's Tags string to the text processors. Because IsMultiline stays false, the
 * single-line list with its case-change processors is offered.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 关键字
    /// </summary>
    internal class KeywordModel : TextModelBase
    {


        public override string Title
        {
            get { return WishLang.Keyword; }
        }

        protected override string GetValue(WishProduct product)
        {
            return product.Tags;
        }

        protected override void SetValue(ref WishProduct product, string value)
        {
            product.Tags = value;
        }

    }
}
