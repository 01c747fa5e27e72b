/*
 * Binds the product Description to the text processors. IsMultiline is not overridden, so the
 * single-line list applies, including its case-change processors.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.Entity;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    /// <summary>
    /// 介绍
    /// </summary>
    internal class DescribeModle : TextModelBase
    {

        public override string Title
        {
            get { return WishLang.Describe; }
        }

        protected override string GetValue(WishProduct product)
        {
            return product.Description;
        }

        protected override void SetValue(ref WishProduct product, string value)
        {
            product.Description = value;
        }
    }
}
