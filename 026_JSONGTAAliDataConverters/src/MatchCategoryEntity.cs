/*
 * One bindable row of the category-matching dialog: it pairs a converted product with the shop
 * category the user picks for it.
 */
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.DataConverters
{
    /// <summary>
    /// 转换来的一个产品与它要对应的本店铺类目（MatchCategory 窗口的一行；TargetCategory 为用户选的叶子类目）
    /// </summary>
    public class MatchCategoryEntity : JSON.GTA.Entity.NotifyPropertyBase
    {
        private AliProductCategory _targetCategory;

        public MatchCategoryEntity(AliProduct product)
        {
            OwnProduct = product;
        }

        /// <summary>
        /// 转换来的产品
        /// </summary>
        public AliProduct OwnProduct { get; private set; }

        /// <summary>
        /// 来源平台的类目名
        /// </summary>
        public string SourceCategoryName
        {
            // A row built with a null product shows no source category name instead of throwing.
            get { return OwnProduct == null ? null : OwnProduct.CategoryName; }
        }

        /// <summary>
        /// 对应的本店铺叶子类目，未选为 null
        /// </summary>
        public AliProductCategory TargetCategory
        {
            get { return _targetCategory; }
            // Raising the change lets the grid cell refresh when the category is set from code.
            set { _targetCategory = value; OnPropertyChanged("TargetCategory"); }
        }
    }
}
