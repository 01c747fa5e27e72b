/*
 * Provides per-shop category services: it builds category trees from the remote API, a downloaded
 * binary file or two local stores, searches them by keyword, resolves attribute value names and
 * category names through file-backed map caches, and decides colour-image eligibility by root
 * category. Objects come from CreateInstance, which keeps one instance per OnlineShop under a
 * lock; the constructor creates the API client and both DAL objects. Flat lists become trees
 * through FindChildCategoryList, which nests entries by ParentCategoryId starting from root id 0.
 * ColourAtla has to run before GetColourAtla for its category filter to take effect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Net;
using System.ComponentModel;

namespace JSON.GTA.Ali.BLL
{
    public class ProductCategory2BLL : INotifyPropertyChanged
    {
        /// <summary>
        /// Both caches are static, so every shop instance reads and writes the same files and
        /// entries; property entries use keys of the form "categoryId-attrId-attrValueId" and
        /// category entries use the bare id.
        /// </summary>
        private static readonly MapCacheBLL _categoryPropertyMap = new MapCacheBLL(System.IO.Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.Ali), "CategoryPropertyMap.txt"), 7);
        private static readonly MapCacheBLL _categoryMap = new MapCacheBLL(System.IO.Path.Combine(OnlineShop.GetPlatformSettingPath(ShopType.Ali), "CategoryMap.txt"), 7);

        /// <summary>
        /// _api talks to the remote service, _dal holds the category tree used for posting, and
        /// _proDal keeps a separate shop category list.
        /// </summary>
        private readonly IProductCategory2API _api;
        private readonly IProductCategoryDAL _dal;
        /// <summary>
        /// product dal
        /// </summary>
        private readonly IProductDAL _proDal;

        /// <summary>
        /// 允许有色图上传的类目
        /// </summary>
        public long[] CategoryIds { get; set; }
        /// <summary>
        /// Private so that callers go through CreateInstance, which reuses one instance per shop.
        /// </summary>
        private ProductCategory2BLL(OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            this.CurrentShop = currentShop;
            _api = ProductCategoryQmApi.CreaceInstance(this.CurrentShop);
            _dal = DALFactory.EnsureInstance.CreateProductCategoryDAL(currentShop);
            _proDal = DALFactory.EnsureInstance.CreateProductDAL(currentShop);
        }

        public ReadOnlyCollection<CarCascadeData> CarmodelFindListByProductId(long ProductId)
        {
            return _api.CarmodelFindListByProductId(ProductId);
        }

        public bool CarmodelUpdateProductCarInfo(long? ProductId, string[] addAfIds, string[] deleteAfIds)
        {
            return _api.CarmodelUpdateProductCarInfo(ProductId, addAfIds, deleteAfIds);
        }


        /// <summary>
        /// 有色图上传类目加载
        /// </summary>
        public void ColourAtla()
        {
            try
            {
                // The downloaded text holds one id per line; a line that does not parse becomes 0.
                // Any failure is swallowed and CategoryIds keeps its previous value, null if never
                // loaded, which GetColourAtla treats as allowing every category.
                using (WebClient w = new WebClient())
                {
                    string s = w.DownloadString("http://api.t04.vendor.example/Data/SmtImageCategory.txt");
                    CategoryIds = s.SplitExt("\r\n").Select(o => o.ToInt64().GetValueOrDefault()).ToArray();
                }
            }
            catch (Exception)
            { }
        }

        public OnlineShop CurrentShop
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns one entry for every requested id: ids the DAL does not know get a placeholder
        /// named UnkownNames. For example, ids {5, 9} with only 5 stored yield the stored 5 plus a
        /// placeholder 9. A repeated id is added only once because the Contains check sees the
        /// earlier placeholder.
        /// </summary>
        public List<AliProductCategory> GetLocalLeafCategoryListByIds(long[] categoryIds)
        {
            var list = _dal.GetLeafCategoryListByIds(categoryIds);
            // 补齐没有的类目
            for (int i = 0; i < categoryIds.Length; i++)
            {
                if (list.Contains(c => c.ID == categoryIds[i]) == false)
                {
                    list.Add(new AliProductCategory { ID = categoryIds[i], Names = AliProductCategory.UnkownNames });
                }
            }
            return list;
        }

        public AliProductCategory GetLocalLeafCategoryById(long categoryId)
        {
            // Returns null when the id is not stored.
            return _dal.GetLeafCategoryListByIds(new long[] { categoryId }).FirstOrDefault();
        }

        public long GetInitialCategoryID(long categoryid)
        {
            return _dal.GetInitialCategoryID(categoryid);
        }

        public int GetCategotyCount()
        {
            return _dal.GetCategoryCount();
        }

        public AliProductCategory[] GetLocalShopCategoryList(LanguageSwitcher languageSwitcher, bool isRefresh = false)
        {
            // The shop list is fetched from the API only when the store is empty or a refresh is
            // requested; saving is skipped when IsEmptyAndGreaterThanZero rejects the fetched
            // array, and the stored list is read back either way.
            if (_proDal.GetCategoryCount() <= 0 || isRefresh)
            {
                var categoryList = GetCategoryTreeListById();
                if (categoryList.IsEmptyAndGreaterThanZero())
                {
                    _proDal.SaveCategoryList(categoryList);
                }
            }
            List<AliProductCategory> source = _proDal.GetCategoryList(languageSwitcher);
            return FindChildCategoryList(source, 0);
        }
        public AliProductCategory[] GetLocalCategoryList(LanguageSwitcher languageSwitcher)
        {
            List<AliProductCategory> source = _dal.GetCategoryList(languageSwitcher);
            return FindChildCategoryList(source, 0);
        }


        /// <summary>
        /// 查找子分类
        /// </summary>
        /// <param name="source"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        private AliProductCategory[] FindChildCategoryList(List<AliProductCategory> source, long parentId)
        {
            var destination = new List<AliProductCategory>();
            foreach (var item in source)
            {
                if(item.ParentCategoryId == parentId)
                {
                    if (item.Isleaf)
                    {
                        item.ChildCategories = null;
                    }
                    else
                    {
                        item.ChildCategories = FindChildCategoryList(source, item.ID);
                    }

                    destination.Add(item);
                }
            }
           
            return destination.ToArray();
        } 


        /// <summary>
        /// 查找子分类
        /// </summary>
        /// <param name="source"></param>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        private List<AliProductCategory> FindCategoryList(List<AliProductCategory> source, long categoryId)
        {
            var destination = new List<AliProductCategory>();
            foreach (var item in source)
            {
                if (item.ID == categoryId)
                {
                    source.Remove(item);
                    if (!item.Isleaf)
                    {
                        item.ChildCategories = FindCategoryList(source, item.ID).ToArray();
                    }
                    destination.Add(item);
                }
            }
            return destination;
        }

        public void SaveCategoryList(AliProductCategory[] categoryList)
        {
            _dal.SaveCategoryList(categoryList);
        }

        public AliProductCategory GetCategoryPaths(long categoryId)
        {
            return _dal.GetCategroyPaths(categoryId);
        }

        /// <summary>
        /// 根据关键字搜索类目
        /// </summary>
        /// <param name="languageSwitcher"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public AliProductCategory[] GetLocalCategoryKeyWordList(LanguageSwitcher languageSwitcher, string keyword, CategoryType categoryType)
        {
            List<AliProductCategory> source = null;
            // CategoryTree searches the posting tree in _dal; any other type searches the shop
            // list in _proDal.
            if (categoryType == CategoryType.CategoryTree)
                source = _dal.GetCategoryList(languageSwitcher);
            else
                source = _proDal.GetCategoryList(languageSwitcher);
            List<AliProductCategory> isLeafSource = null;
            #region 过滤出所有末级类目
            // Only leaves are starting points: each leaf's whole ancestor chain is kept when the
            // leaf or any ancestor matches.
            isLeafSource = source.Where(m => m.Isleaf == true).ToList<AliProductCategory>();
            #endregion
            CategorySearch model = new CategorySearch();
            model.keyWrord = keyword;
            model.source = source;
            model.languageSwitcher = languageSwitcher;
            // A fresh result list is needed because FindUpCategoryList appends to it rather than
            // replacing it.
            model.ListCategory = new List<AliProductCategory>();
            var result = FindUpCategoryList(model, isLeafSource);
            // Nesting the flat matches from root 0 returns each matching leaf together with its
            // full ancestor path.
            return FindChildCategoryList(result, 0);
        }

        /// <summary>
        /// 查找所有关键字分类
        /// </summary>
        /// <param name="cateSearch"></param>
        /// <param name="isleafSource"></param>
        /// <returns></returns>
        public List<AliProductCategory> FindUpCategoryList(CategorySearch cateSearch, List<AliProductCategory> isleafSource)
        {

            #region 循环父级末级
            foreach (var isleafItem in isleafSource)
            {
                List<AliProductCategory> list = new List<AliProductCategory>();
                list.Add(isleafItem);
                bool isContain = containKeyword(cateSearch, isleafItem);
                upAllFindCategoryList(cateSearch, isleafItem.ParentCategoryId, ref list, ref isContain);
                if (isContain)
                {
                    cateSearch.ListCategory.AddRange(list);
                }
            }
            #endregion
            return cateSearch.ListCategory.Distinct<AliProductCategory>().ToList();
        }
        /// <summary>
        /// 判定分类中是否包含关键关键字
        /// </summary>
        /// <param name="cateSearch"></param>
        /// <param name="cate"></param>
        /// <returns></returns>
        public bool containKeyword(CategorySearch cateSearch, AliProductCategory cate)
        {
            int index = -1;
            // CN compares CnName case-sensitively, EN compares EnName case-insensitively when it
            // is present, and ALL tries CnName first and then EnName; any other switcher value
            // checks only the id.
            if (cateSearch.languageSwitcher == Entity.LanguageSwitcher.CN)
            {
                index = cate.CnName.IndexOf(cateSearch.keyWrord);
            }
            if (cateSearch.languageSwitcher == Entity.LanguageSwitcher.EN && cate.EnName != null)
            {
                index = cate.EnName.ToLower().IndexOf(cateSearch.keyWrord.ToLower());
            }
            if (cateSearch.languageSwitcher == Entity.LanguageSwitcher.ALL)
            {
                index = cate.CnName.IndexOf(cateSearch.keyWrord);
                if (index < 0 && cate.EnName != null)
                {
                    index = cate.EnName.ToLower().IndexOf(cateSearch.keyWrord.ToLower());
                }
            }
            // When no name matches, the keyword is looked for inside the decimal id, so keyword
            // "123" matches id 51234.
            if (index < 0)
            {
                index = cate.ID.ToString().ToLower().IndexOf(cateSearch.keyWrord.ToLower());
            }
            if (index >= 0)
                return true;
            return false;
        }
        /// <summary>
        ///  递归查找父级类目
        /// </summary>
        /// <param name="cateSearch"></param>
        /// <param name="parentId"></param>
        /// <param name="list"></param>
        /// <param name="isContain"></param>
        public void upAllFindCategoryList(CategorySearch cateSearch, long parentId, ref List<AliProductCategory> list, ref bool isContain)
        {
            // Looks the parent up in the full source, not only among leaves, and appends it to the
            // caller's path.
            AliProductCategory parentCate = cateSearch.source.Where(m => m.ID == parentId).FirstOrDefault();
            list.Add(parentCate);
            // Once a match has been found, higher ancestors are still appended to the path but are
            // no longer tested.
            if (!isContain)
            {
                isContain = containKeyword(cateSearch, parentCate);
            }
            // Recursion stops at the first ancestor whose parent id is 0.
            if (parentCate.ParentCategoryId != 0)
            {
                upAllFindCategoryList(cateSearch, parentCate.ParentCategoryId, ref list, ref isContain);
            }
        }

        public CategoryQualification[] CategoryQualificationsList(long cateId)
        {
            return _api.CategoryQualificationsList(cateId);
        }
        public ProductMsrEuInfo GetMsrEuInfos(long cateId, bool isRefresh)
        {
            return _api.GetMsrEuInfos(cateId, isRefresh);
        }
        /// <summary>
        /// Makes one API call per non-leaf node, recursing depth-first. Leaves get null children,
        /// and a level-1 category whose child array fails IsEmptyAndGreaterThanZero is dropped from
        /// the result.
        /// </summary>
        public AliProductCategory[] GetCategoryTreeListById(long cateId = 0)
        {
            List<AliProductCategory> categoryTreeList = new List<AliProductCategory>();
            var cate = _api.GetCategoryTreeListById(true, cateId);
            if (cate != null)
                foreach (var item in cate)
                {
                    if (!item.Isleaf)
                    {
                        item.ChildCategories = GetCategoryTreeListById(item.ID);
                    }
                    else
                    {
                        item.ChildCategories = null;
                    }
                    if (item.Level == 1 && !item.ChildCategories.IsEmptyAndGreaterThanZero())
                    {
                        continue;
                    }
                    categoryTreeList.Add(item);
                }
            return categoryTreeList.ToArray();
        }

        public AliProductAttribute2[] GetProductAttributes(long cateId, bool isRefresh = false, bool IsOverdue = true)
        {
            // Top-level attributes are requested with a null parent attribute/value list.
            return GetProductAttributes(cateId, null, isRefresh, IsOverdue);
        }

        public AliProductAttribute2[] GetProductAttributes(long cateId, List<KeyValuePair<long, long>> parentAttrValueList, bool isRefresh = false, bool IsOverdue = true)
        {
            return _api.GetChildAttributesResultByPostCateIdAndPath(cateId, parentAttrValueList, isRefresh, IsOverdue);
        }

        public List<AliProductCategory> CategoryForecast(string subject, string imageUrl)
        {
            // Skips the API call and returns null when either the subject or the image URL is
            // blank.
            if (string.IsNullOrWhiteSpace(subject) || string.IsNullOrWhiteSpace(imageUrl))
                return null;
            return _api.CategoryForecast(subject, imageUrl);
        }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Explicit add and remove accessors keep the handlers in a field marked NonSerialized.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// On property changed.
        /// </summary>
        /// <param name="propertyName">property name.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns null when either id is not positive, the list is null, the attribute is absent
        /// or it has no value id. Otherwise the key for category 10, attribute 2, value 7 is
        /// "10-2-7". A cache miss looks the name up through FindPropertyValue and caches the result
        /// even when it is null.
        /// </summary>
        public string GetPropertyValue(long categoryId, long attrId, ReadOnlyCollection<AliProductProperty> propertyList)
        {
            if (categoryId > 0 && propertyList != null && attrId > 0)
            {
                var perperty = propertyList.FirstOrDefault(p => p.AttrId == attrId);
                if (perperty != null)
                {
                    if (perperty.AttrValueId != null)
                    {
                        string value;
                        var key = string.Join("-", categoryId, perperty.AttrId, perperty.AttrValueId.Value);
                        if (_categoryPropertyMap.TryGetValue(key, out value))
                        {
                            return value;
                        }
                        value = FindPropertyValue(categoryId, perperty.AttrId, perperty.AttrValueId.Value);
                        _categoryPropertyMap.SetValue(key, value);
                        return value;
                    }
                }
            }
            return null;
        }

        private string FindPropertyValue(long categoryId, long attrId, long attrValueId)
        {
            // Uses the non-refresh attribute request; only attributes that are
            // AliProductAttribute2WithChildren carry the Values searched here.
            var pros = GetProductAttributes(categoryId, false);
            if (pros != null)
            {
                foreach (var pro in pros)
                {
                    if (pro.Id == attrId)
                    {
                        var cpro = pro as AliProductAttribute2WithChildren;
                        if (cpro?.Values != null)
                        {
                            foreach (var value in cpro.Values)
                            {
                                if (value.Id == attrValueId)
                                {
                                    // Returns the text form of the matching value's Names, or null
                                    // when Names is null.
                                    return value.Names?.ToString();
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 根据类目ID获取类目名称
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public string GetCategoryName(long categoryId)
        {
            // A cache miss asks the API and stores CnName, null included, so a missing category is
            // not requested again while the cached entry remains.
            var key = categoryId.ToString();
            string value;
            if (_categoryMap.TryGetValue(key, out value))
            {
                return value;
            }
            var category = _api.GetPostCategoryById(categoryId);
            value = category?.CnName;
            _categoryMap.SetValue(key, value);
            return value;
        }

        /// <summary>
        /// The _instances.
        /// </summary>
        private static Dictionary<OnlineShop, ProductCategory2BLL> _instances = new Dictionary<OnlineShop, ProductCategory2BLL>();
        public static ProductCategory2BLL CreateInstance(OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            ProductCategory2BLL bll;
            // The lock stops concurrent callers from creating two instances for the same shop.
            lock (_instances)
            {
                if (!_instances.TryGetValue(currentShop, out bll))
                {
                    bll = new ProductCategory2BLL(currentShop);

                    _instances[currentShop] = bll;
                }
            }

            return bll;
        }


        #region 新版类目

        private static FileStream OpenFile(string fileName)
        {
            // FileShare.ReadWrite lets the file be opened even while another handle has it open
            // for writing.
            return new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// A string is stored as one length byte followed by that many UTF-8 bytes, so it holds at
        /// most 255 bytes; a length of 0, or -1 at end of stream, yields null.
        /// </summary>
        private static string GetString(FileStream stream)
        {
            if (stream.CanRead)
            {
                var length = stream.ReadByte();
                if (length > 0)
                {
                    var a = new byte[length];
                    stream.Read(a, 0, a.Length);
                    return Encoding.UTF8.GetString(a);
                }
                else
                {
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// Reads 8 bytes in BitConverter's machine byte order.
        /// </summary>
        private static long GetInt64(FileStream stream)
        {
            var a = new byte[8];
            stream.Read(a, 0, a.Length);
            return BitConverter.ToInt64(a, 0);
        }

        private static bool GetBoolean(FileStream stream)
        {
            var a = new byte[1];
            stream.Read(a, 0, a.Length);
            return BitConverter.ToBoolean(a, 0);
        }

        /// <summary>
        /// Each record is laid out as id (8 bytes), parent id (8), leaf flag (1), then three
        /// length-prefixed strings: Chinese name, English name and features. Records are read until
        /// the position reaches the file length, nested from root 0, and saved to _dal. A missing
        /// file throws.
        /// </summary>
        public void GetCategoryList()
        {
            var dataFilePath = System.IO.Path.Combine(CurrentShop.PlatformDataPath, "Category.dat");
            if (!File.Exists(dataFilePath))
            {
                throw new Exception("类目文件不存在");
            }

            var categories = new List<AliProductCategory>();
            using (var fs = OpenFile(dataFilePath))
            {
                while (fs.Position < fs.Length)
                {
                    var category = new AliProductCategory();

                    var categoryId = GetInt64(fs);
                    var parentId = GetInt64(fs);
                    var isLeaf = GetBoolean(fs);
                    var name1 = GetString(fs);
                    var name2 = GetString(fs);
                    var feature = GetString(fs);
                    category.Names.Add("zh", name1);
                    category.Names.Add("en", name2);
                    category.ID = categoryId;
                    category.Isleaf = isLeaf;
                    category.ParentCategoryId = parentId;
                    category.Features = feature;
                    categories.Add(category);
                }
            }

            if (categories.IsEmptyAndGreaterThanZero())
            {
                SaveCategoryList(FindChildCategoryList(categories, 0).ToArray());
            }
        }

        public void CategoryLoading()
        {
            var platformPath = CurrentShop.PlatformDataPath;
            using (var w = new WebClient())
            {
                // The download overwrites Category.dat in the platform data folder before parsing;
                // network and parsing exceptions propagate to the caller.
                w.DownloadFile(string.Format("{0}Data/CategoryNew.bin", Utilities.WebUtility.GetApiUri()), System.IO.Path.Combine(platformPath, "Category.dat"));
                this.GetCategoryList();
            }

        }

        /// <summary>
        /// Id 0 gives false, a list that was never loaded gives true, and otherwise the answer is
        /// whether the category's root ancestor is in CategoryIds.
        /// </summary>
        public bool GetColourAtla(long categoryId)
        {
            if (categoryId != 0)
            {
                if (CategoryIds == null)
                {
                    return true;
                }
                else
                {
                    long pid = ParenCategoryId(categoryId);
                    return CategoryIds.Contains(pid);
                }
            }
            return false;
        }

        private long ParenCategoryId(long categoryId)
        {
            // Loads the whole posting tree from _dal so that parents can be followed without
            // further queries.
            var categorys = this._dal.GetCategoryList();

            return ParenCategoryId(categoryId, categorys.ToArray());

        }

        /// <summary>
        /// Follows ParentCategoryId up to the entry whose parent is 0 and returns that entry's id.
        /// An id not found in the array also gives parent 0, so the id itself comes back; any
        /// exception yields 0.
        /// </summary>
        private long ParenCategoryId(long categoryId, AliProductCategory[] categories)
        {
            try
            {
                var category = categories.FirstOrDefault(o => o.ID == categoryId);

                var pid = category?.ParentCategoryId ?? 0;

                if (pid != 0)
                {
                    return ParenCategoryId(pid, categories);
                }
                else
                {
                    return categoryId;
                }
            }
            catch (Exception)
            {

                return 0;
            }

        }

        public bool IsCarCascade(long categoryId)
        {
            // Reads the answer from the local category store.
            return this._dal.IsCarCascade(categoryId);
        }



        #endregion
    }


    /// <summary>
    /// Carries one search: the keyword, the full list used to look up ancestors, the language rule,
    /// and the results accumulated across leaves.
    /// </summary>
    public class CategorySearch
    {
        public List<AliProductCategory> source { get; set; }
        public string keyWrord { get; set; }
        public LanguageSwitcher languageSwitcher { get; set; }

        public List<AliProductCategory> ListCategory { get; set; }
    }
}
