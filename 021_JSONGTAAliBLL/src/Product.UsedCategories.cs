/*
 * Builds the used-categories dropdown lazily, once per Product instance, from the categories of
 * the products in SummaryProducts.
 */
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 用过的类目（017 的类目选择控件 ProductCategoryControl 的下拉列表）
    /// </summary>
    public partial class Product
    {
        private ObservableCollection<AliProductCategory> _usedProductCategoryList;

        /// <summary>
        /// 用过的类目：店铺商品的类目（名称取本地类目库，没有的为未知类目），加上编辑时选过的
        /// </summary>
        public ObservableCollection<AliProductCategory> UsedProductCategoryList
        {
            get
            {
                if (_usedProductCategoryList == null)
                {
                    // A snapshot of SummaryProducts is taken first, only positive category IDs are
                    // kept, and duplicates are removed. An empty set skips the category lookup.
                    // Later changes to SummaryProducts don't refresh the list.
                    var ids = SummaryProducts.ToArray().Select(p => p.CategoryId).Where(id => id > 0).Distinct().ToArray();
                    _usedProductCategoryList = new ObservableCollection<AliProductCategory>(
                        ids.Length == 0 ? new AliProductCategory[0] : CategoryBLL.GetLocalLeafCategoryListByIds(ids).ToArray());
                }
                return _usedProductCategoryList;
            }
        }
    }
}
