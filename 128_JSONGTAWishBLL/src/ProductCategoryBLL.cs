/*
 * Serves product categories for one shop. The full category list is downloaded from the product
 * API, using the first enabled shop that has a token, and is cached through the data layer.
 * GetLocalShopCategoryList downloads and saves when nothing is stored locally or a refresh is
 * asked for. Otherwise it reads the local rows and links them into a tree starting below parent id
 * 1. Keyword search walks each leaf up its parent chain and keeps the whole chain when any name in
 * it contains the keyword, then builds the tree from the kept nodes. Instances are shared per shop
 * through CreateInstance.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using JSON.GTA.Entity;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.IDAL;
using JSON.GTA.Wish.SqliteDAL;
using JSON.GTA.Wish.Entity;

#endregion

namespace JSON.GTA.Wish.BLL
{
    public class ProductCategoryBLL
    {
        private IProductCategoryDAL _dal;
        private ProductAPI _productCategoryAPI;
        /// <summary>
        /// Supplies the enabled shops whose token authorises the remote category and attribute
        /// requests.
        /// </summary>
        private ShopBLL shopBLL;
        public OnlineShop CurrentShop
        {
            get;
            private set;
        }

        /// <summary>
        /// Private, so every instance comes from CreateInstance and each shop object gets one
        /// shared instance.
        /// </summary>
        private ProductCategoryBLL(OnlineShop currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");

            CurrentShop = currentShop;
            _dal = new ProductCategoryDAL(currentShop);
            _productCategoryAPI = new ProductAPI();
            shopBLL = ShopBLL.CreateInstance(currentShop);
        }

        /// <summary>
        ///     获取产品的所属类别路径信息
        /// </summary>
        public ProductCategory GetCategoryPaths(long categoryId)
        {
            return _dal.GetCategroyPaths(categoryId);
        }

        /// <summary>
        ///     检查本地是否存在类目记录
        /// </summary>
        internal bool CheckIsExistCagetory()
        {
            return _dal.CheckIsExistCagetory();
        }

        public ProductCategory[] GetCategoryTreeListByIdNew()
        {
            // The request is made with the first enabled shop whose token is non-empty, not with
            // CurrentShop directly.
            WishShop shop= shopBLL.EnableShop.FirstOrDefault(s => !s.ShopToken.IsEmpty());
            if (shop != null)
            {
                return _productCategoryAPI.GetProductCategories(shop);
            }
            // Null when no enabled shop has a token, so callers must check before using the
            // result.
            return null;
        }

        /// <summary>
        ///     获取本地Leaf类
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public ProductCategory GetLocalLeafCategoryById(long categoryId)
        {
            // Reuses the multi-id name query with a single id and takes the first match, or null
            // when nothing comes back.
            var cagetoryCollection = _dal.SelectProductCategoryName(new[] { categoryId });

            if (cagetoryCollection == null) return null;
            return cagetoryCollection.FirstOrDefault();
        }
        /// <summary>
        ///     获取本地数据
        /// </summary>
        /// <param name="isRefresh"></param>
        /// <returns></returns>
        public ProductCategory[] GetLocalShopCategoryList(bool isRefresh = false)
        {
            // A failed or empty download does not return early; execution falls through to
            // whatever is stored locally.
            if (!this.CheckIsExistCagetory() || isRefresh)
            {
                var list = this.GetCategoryTreeListByIdNew();
                if (list.IsEmptyAndGreaterThanZero())
                {
                    this._dal.SaveProductCategory(list);
                    // The downloaded list is returned flat as received, without the tree built by
                    // FindChildCategoryList below.
                    return list;
                }
            }

            var localSource = this._dal.SelectProductCategory();
            var source = localSource == null ? null : localSource.ToList();

            if (source.IsEmptyAndGreaterThanZero())
            {
                // Top-level categories are those whose ParentId is 1; rows whose chain never
                // reaches 1 are left out of the tree.
                return this.FindChildCategoryList(source, 1L);
            }

            // An empty array, not null, when nothing is stored locally.
            return new ProductCategory[] { };
        }

        /// <summary>
        /// Recursively gathers the items whose ParentId equals parentId, scanning the whole source
        /// at each level. It sets Child on the source objects themselves, so a later call
        /// overwrites the links. Leaves get a null Child, and a non-leaf with no children gets an
        /// empty array. Example: A(id 2, parent 1) and leaf B(id 3, parent 2) give [A], with
        /// A.Child = [B] and B.Child = null.
        /// </summary>
        private ProductCategory[] FindChildCategoryList(List<ProductCategory> source, long parentId)
        { 
            var result = new List<ProductCategory>();

            foreach (var item in source)
            {
                if (item.ParentId == parentId)
                {
                    if (item.IsLeaf)
                    {
                        item.Child = null;
                    }
                    else
                    {
                        item.Child = this.FindChildCategoryList(source, item.CategoryId);

                    }
                    result.Add(item);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Keyed by the OnlineShop object under its own equality; the lock keeps two threads from
        /// building separate instances for the same shop.
        /// </summary>
        static Dictionary<OnlineShop, ProductCategoryBLL> _instances = new Dictionary<OnlineShop, ProductCategoryBLL>();
        public static ProductCategoryBLL CreateInstance(OnlineShop currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");

            ProductCategoryBLL instance;
            lock (_instances)
            {
                if (!_instances.TryGetValue(currentShop, out instance))
                {
                    instance = new ProductCategoryBLL(currentShop);
                    _instances[currentShop] = instance;
                }
            }
            return instance;
        }

        internal ProductCategory[] SelectCategory(long[] categoryIds)
        {
            return _dal.SelectProductCategoryName(categoryIds);
        }

        /// <summary>
        /// 关键词搜索分类
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public ProductCategory[] GetLocalCategoryKeyWordList(string keyword)
        {
            var distractSource = this._dal.SelectProductCategory();

            List<ProductCategory> leafSource = null;
            leafSource = distractSource.Where(m => m.IsLeaf).ToList();
            CategorySearch cateSearch = new CategorySearch();
            cateSearch.keyWrord = keyword;
            cateSearch.source = distractSource;
            cateSearch.ListCategory = new List<ProductCategory>();
            // Only local data is searched. The matching chains are deduplicated, then rebuilt into
            // a tree from root id 1.
            return this.FindChildCategoryList(this.FindUpCategoryList(cateSearch, leafSource), 1L);
        }

        
        /// <summary>
        /// For each leaf, builds the list of the leaf plus its ancestors and appends the whole
        /// chain to ListCategory when any member matches. Example: leaf "Boots" under "Men" under
        /// "Shoes". Keyword "boot" matches the leaf and keyword "shoe" matches an ancestor, and
        /// either way all three are kept. Shared ancestors are appended once per matching leaf, and
        /// Distinct with default equality removes the repeats.
        /// </summary>
        public List<ProductCategory> FindUpCategoryList(CategorySearch cateSearch, List<ProductCategory> isleafSource)
        {
            foreach (var l in isleafSource)
            {
                if (l != null)
                {
                    List<ProductCategory> list = new List<ProductCategory>();
                    list.Add(l);
                    bool isContain = containKeyword(cateSearch, l);
                    upAllFindCategoryList(cateSearch, l.ParentId, ref list, ref isContain);
                    if (isContain)
                    {
                        cateSearch.ListCategory.AddRange(list);
                    }
                }
            }
            return cateSearch.ListCategory.Distinct().ToList();
        }

        /// <summary>
        /// 关键字是否在当前分类名包含
        /// </summary>
        /// <param name="cateSearch"></param>
        /// <param name="cate"></param>
        /// <returns></returns>
        public bool containKeyword(CategorySearch cateSearch, ProductCategory cate)
        {
            if (cate == null) return false;
            int index = -1;
            if (index < 0)
            {
                // Case-insensitive substring test through ToLower on both sides; an empty keyword
                // gives index 0 and so matches every category.
                index = cate.CategroyName.ToString().ToLower().IndexOf(cateSearch.keyWrord.ToLower());
            }
            if (index >= 0)
            {
                return true;
            } 
            return false;
        }

        /// <summary>
        /// 递归包含关键字分类的所有父分类
        /// </summary>
        /// <param name="cateSearch"></param>
        /// <param name="parentId"></param>
        /// <param name="list"></param>
        /// <param name="isContain"></param>
        public void upAllFindCategoryList(CategorySearch cateSearch, long parentId, ref List<ProductCategory> list, ref bool isContain)
        {
            // Looks up the parent by id in the full source and appends it. Recursion stops after
            // adding the category whose ParentId is 1, so the chain ends at the top level and
            // never includes id 1 itself.
            var parentCate = cateSearch.source.Where(m => m.CategoryId == parentId).FirstOrDefault();

            list.Add(parentCate);
            // Once a match is found, names further up are not tested, but the chain is still
            // completed.
            if (!isContain)
            {
                isContain = containKeyword(cateSearch, parentCate);
            }
            if (parentCate.ParentId != 1L)
            {
                upAllFindCategoryList(cateSearch, parentCate.ParentId, ref list, ref isContain);
            }
        }

        /// <summary>
        /// 获取分类属性值
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="isRefresh"></param>
        /// <returns></returns>
        public ProductAttr[] GetCategoryAttrs(long categoryId, bool isRefresh = false)
        {
            // Uses the same token-bearing shop selection as the category download; the
            // null-conditional also covers a null EnableShop, returning null.
            WishShop shop = this.shopBLL.EnableShop?.FirstOrDefault(s => !s.ShopToken.IsEmpty());

            if (shop != null)
            {
                return _productCategoryAPI.GetCategoryAttrs(shop, categoryId, isRefresh);
            }

            return null;
        }
    }

    /// <summary>
    /// Carries the keyword, the full flat source used for parent lookups, and the result list that
    /// FindUpCategoryList appends to across leaves.
    /// </summary>
    public class CategorySearch
    {
        public ProductCategory[] source { get; set; }
        public string keyWrord { get; set; }

        public List<ProductCategory> ListCategory { get; set; }
    }
}
