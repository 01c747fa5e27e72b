/*
 * Builds the eBay category tree of a site for one shop, and caches per-category specifics and
 * features as XML files. Instances come only from EnsureInstances, one per ShopId. Category lists
 * come from the local DAL, or from the online API when the local store is empty or a refresh is
 * forced, and online results are saved back to the DAL. The flat list is then turned into a
 * root-and-children tree and published into the observable Category collection while IsLoadData is
 * true. RefreshData and RefreshFeature read or refetch files under Category\<siteID>\<categoryID>
 * while holding the per-nickname gate from BaseBLL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.DAL;
using JSON.GTA.Ebay.IDAL;
using System.IO;
using JSON.GTA.Ebay.Entity;
using System.Xml.Serialization;
using System.Threading;
using JSON.GTA.API.Contract;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Ebay.BLL
{
    public class CategoryBLL:BaseBLL
    {
        private CategoryAPI _categoryAPI;
        private ICategoryDAL _categoryDAL;
        /// <summary>
        /// Shared with every object that asks BaseBLL for the same nickname. RefreshData and
        /// RefreshFeature wait on it first and release it in finally, so their cache file work for
        /// this shop never overlaps.
        /// </summary>
        private AutoResetEvent FileLock;
        private CategoryBLL(OnlineShop currentShop):base(currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            FileLock = BaseBLL.GetCurrentDBLock(currentShop.Nickname);

            _categoryAPI = new CategoryAPI(currentShop);
            _categoryDAL = Ebay.DAL.DALFactory.CategoryDAL((ONLINE_SHOP)currentShop);
            // The collection is tied to the application's synchronization context, and the loaders
            // change it only through ClearForThread and AddForThread.
            this.Category = new AsyncObservableCollection<EbayCategoryType>(AppContext.asyncOperation.SynchronizationContext);
        }

        /// <summary>
        /// Keyed by ShopId, and the lock in EnsureInstances makes lookup and creation one step. A
        /// later call with another OnlineShop object that has the same ShopId gets the instance
        /// built from the first one.
        /// </summary>
        private static readonly Dictionary<long, CategoryBLL> _instance = new Dictionary<long, CategoryBLL>();

        public static CategoryBLL EnsureInstances(OnlineShop shop)
        {
            lock (_instance)
            {
                CategoryBLL instance;
                if (!_instance.TryGetValue(shop.ShopId, out instance))
                {
                    instance = new CategoryBLL(shop);
                    _instance[shop.ShopId] = instance;
                }

                return instance;
            }
        }

        /// <summary>
        /// Set true at the start of each category load and reset in finally, so bound views see the
        /// loading state end even when a load throws. The setter raises PropertyChanged only on an
        /// actual change.
        /// </summary>
        private bool _isLoadData;
        public bool IsLoadData
        {
            get
            {
                return _isLoadData;
            }
            set
            {
                if (_isLoadData != value)
                {
                    _isLoadData = value;
                    this.OnPropertyChanged("IsLoadData");
                }
            }
        }

        /// <summary>
        /// A flat copy of every loaded category, taken before the tree is built, because building
        /// the tree removes entries from the working list.
        /// </summary>
        public EbayCategoryType[] UnclassifiedCategory { get; set; }

        public AsyncObservableCollection<EbayCategoryType> Category { get; set; }

        public EbayCategoryType GetOneCategory(int siteID, string categoryID)
        {
            try
            {
                return _categoryDAL.GetOneCategory(siteID, categoryID);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        private AsyncObservableCollection<EbayCategoryType> GetLocalCategory(int siteID)
        {
            try
            {
                IsLoadData = true;
                categoryData = _categoryDAL.GetCategorys(siteID);
                UnclassifiedCategory = categoryData.ToArray();

                // When the local store has no categories, the online path runs instead, and it
                // also saves what it gets into the DAL.
                if (categoryData.Count <= 0)
                {
                    //本地没有数据,先在线获取一次
                    return GetOnlineCategory(siteID);
                }

                var categoryList = CategoryData();

                this.Category.ClearForThread();
                foreach (var item in categoryList)
                {
                    this.Category.AddForThread(item);
                }

                // Category already holds the roots, so clearing the working list doesn't empty the
                // published collection.
                categoryData.Clear();
                return this.Category;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                IsLoadData = false;
            }
        }

        /// <summary>
        /// isRefre forces an online fetch. Otherwise the local store is used, and GetLocalCategory
        /// itself falls back to the online fetch when it finds nothing.
        /// </summary>
        public void RefreCategoryData(int siteID, bool isRefre = false)
        {
            try
            {
                if (isRefre)
                {
                    GetOnlineCategory(siteID);
                }
                else if (GetLocalCategory(siteID) == null)
                {
                    GetOnlineCategory(siteID);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        private AsyncObservableCollection<EbayCategoryType> GetOnlineCategory(int siteID)
        {
            try
            {
                IsLoadData = true;
                categoryData = _categoryAPI.GetCategories(siteID);
                if (categoryData != null && categoryData.Count > 0)
                {
                    // Only a non-empty result is saved to the DAL.
                    _categoryDAL.SaveCategory(categoryData);
                }
                UnclassifiedCategory = categoryData.ToArray();

                var categoryList = CategoryData();

                this.Category.ClearForThread();
                foreach (var item in categoryList)
                {
                    this.Category.AddForThread(item);
                }

                categoryData.Clear();
                return this.Category;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                IsLoadData = false;
            }
        }

        /// <summary>
        /// The working list shared by the loaders, CategoryData and GetChildCategory. It first
        /// holds the flat list, loses non-leaf nodes as the tree is built, and is then replaced by
        /// the list of roots.
        /// </summary>
        private IList<EbayCategoryType> categoryData { get; set; }

        /// <summary>
        /// Roots are entries whose CategoryID equals their own CategoryParentID, and each root is
        /// expanded recursively. For example, a flat list with A (parent A) and B (parent A, leaf)
        /// gives [A] with A.ChildCategory = [B]. A null or empty list is returned as it is.
        /// </summary>
        private IList<EbayCategoryType> CategoryData()
        {
            if (categoryData != null && categoryData.Count > 0)
            {
                var parentCategoryArray = categoryData.Where(c => c.CategoryID == c.CategoryParentID).ToList();
                foreach (var parentCategory in parentCategoryArray)
                {
                    GetChildCategory(parentCategory);
                }
                categoryData = parentCategoryArray;
            }
            return categoryData;
        }

        /// <summary>
        /// Leaves return null and keep whatever ChildCategory they had. A non-leaf node gets an
        /// array of every entry naming it as parent, which is empty if there are none, and each
        /// child is expanded in turn. Leaf children stay in the working list.
        /// </summary>
        private IList<EbayCategoryType> GetChildCategory(EbayCategoryType category)
        {
            if (category.LeafCategory)
            {
                return null;
            }
            // A root lists itself as its parent, so it must leave the working list before the
            // child search. Otherwise it would be found as its own child and the recursion would
            // not end.
            categoryData.Remove(category);
            var leafCategoryArray = categoryData.Where(c => c.CategoryParentID == category.CategoryID).ToList();
            if (leafCategoryArray == null)
            {
                category.ChildCategory = null;
            }
            else
            { category.ChildCategory = leafCategoryArray.ToArray(); }

            if (category.ChildCategory != null)
            {
                foreach (var leafCategory in category.ChildCategory)
                {
                    GetChildCategory(leafCategory);
                }
            }

            return category.ChildCategory;
        }

        /// <summary>
        /// Builds &lt;platform
        /// path&gt;\Category\&lt;siteID&gt;\&lt;categoryID&gt;\&lt;typeName&gt;.xml and creates the
        /// folder if needed. For example, siteID 0, category "123" and "CategorySpecifics" give
        /// ...\Category\0\123\CategorySpecifics.xml.
        /// </summary>
        private string GetDataPath(string categoryID, int siteID, string typeName)
        {
            string specificsPath = Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ebay), "Category", siteID.ToString(), categoryID);
            if (!Directory.Exists(specificsPath))
            {
                Directory.CreateDirectory(specificsPath);
            }
            return Path.Combine(specificsPath, typeName + ".xml");
        }

        private void SaveData(string dataPath, EbayGetCategorySpecifics data)
        {
            try
            {
                XmlSerializer xmls = new XmlSerializer(typeof(EbayGetCategorySpecifics));
                using (FileStream fs = new FileStream(dataPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    xmls.Serialize(fs, data);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        private EbayGetCategorySpecifics GetSpecificsData(string dataPath)
        {
            try
            {
                XmlSerializer xmls = new XmlSerializer(typeof(EbayGetCategorySpecifics));
                // FileMode.Open throws FileNotFoundException when no cache file exists.
                using (FileStream fs = new FileStream(dataPath, FileMode.Open, FileAccess.ReadWrite))
                {
                    return (EbayGetCategorySpecifics)xmls.Deserialize(fs);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        private EbayGetCategorySpecifics specificsData;
        /// <summary>
        /// The change check compares references, so assigning the same instance again raises no
        /// event.
        /// </summary>
        public EbayGetCategorySpecifics SpecificsData
        {
            get { return specificsData; }
            set
            {
                if (specificsData != value)
                {
                    specificsData = value;
                    this.OnPropertyChanged("SpecificsData");
                }
            }
        }

        /// <summary>
        /// Fills SpecificsData from the cache file or the API. For a missing file, FileInfo reports
        /// a last-write time in 1601, so the age test passes and the API is called. A file written
        /// 31 days ago, or isUpdate true, also triggers a fetch, and a non-null result is saved and
        /// published. A fresher file is deserialized, and if that yields null the API is used
        /// instead.
        /// </summary>
        public void RefreshData(string caregoryID, int siteID, bool isUpdate = false)
        {
            try
            {
                FileLock.WaitOne();
                string dataPath = GetDataPath(caregoryID, siteID, "CategorySpecifics");
                FileInfo fi = new FileInfo(dataPath);
                if (isUpdate || (DateTime.Now - fi.LastWriteTime).TotalDays > 30)
                {
                    EbayGetCategorySpecifics data = _categoryAPI.GetCategorySpecifics(caregoryID, siteID);
                    if (data != null)
                    {
                        SaveData(dataPath, data);
                        SpecificsData = data;
                    }
                }
                else
                {
                    EbayGetCategorySpecifics data = GetSpecificsData(dataPath);
                    if (data != null)
                    {
                        SpecificsData = data;
                    }
                    else
                    {
                        data = _categoryAPI.GetCategorySpecifics(caregoryID, siteID);
                        if (data != null)
                        {
                            SaveData(dataPath, data);
                            SpecificsData = data;
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (IOException)
            {
                // Reached for I/O failures other than a missing file, which the earlier catch
                // ignores and which leaves SpecificsData unchanged. That catch must come first
                // because FileNotFoundException derives from IOException. The caller gets the
                // EbayLang.FileLoading message instead of the original error.
                throw new Exception(EbayLang.FileLoading);
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // Releasing in finally keeps a failure from leaving the gate closed, which would
                // block every later RefreshData and RefreshFeature for this nickname.
                FileLock.Set();
            }
        }

        private void SaveFeature(string dataPath, EbayCategoryFeature feature)
        {
            try
            {
                XmlSerializer xmls = new XmlSerializer(typeof(EbayCategoryFeature));
                using (FileStream fs = new FileStream(dataPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    xmls.Serialize(fs, feature);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        private EbayCategoryFeature GetFeature(string dataPath)
        {
            try
            {
                XmlSerializer xmls = new XmlSerializer(typeof(EbayCategoryFeature));
                using (FileStream fs = new FileStream(dataPath, FileMode.Open, FileAccess.ReadWrite))
                {
                    return (EbayCategoryFeature)xmls.Deserialize(fs);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        private EbayCategoryFeature _featureData;
        public EbayCategoryFeature FeatureData
        {
            get { return _featureData; }
            set
            {
                if (_featureData != value)
                {
                    _featureData = value;
                    OnPropertyChanged("FeatureData");
                }
            }
        }

        /// <summary>
        /// 更新分类包含的属性
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="siteID"></param>
        public void RefreshFeature(string categoryID, int siteID, bool isUpdate = false)
        {
            // Follows the same cache flow as RefreshData, using CategoryFeature.xml, the feature
            // API and FeatureData under the same gate. A specifics refresh and a feature refresh
            // for one nickname therefore never run at the same time.
            try
            {
                FileLock.WaitOne();
                string dataPath = GetDataPath(categoryID, siteID, "CategoryFeature");
                FileInfo fi = new FileInfo(dataPath);
                if (isUpdate || (DateTime.Now - fi.LastWriteTime).TotalDays > 30)
                {
                    EbayCategoryFeature data = _categoryAPI.GetCategoriesFeature(categoryID, siteID);
                    if (data != null)
                    {
                        SaveFeature(dataPath, data);
                        FeatureData = data;
                    }
                }
                else
                {
                    EbayCategoryFeature data = GetFeature(dataPath);
                    if (data != null)
                    {
                        FeatureData = data;
                    }
                    else
                    {
                        data = _categoryAPI.GetCategoriesFeature(categoryID, siteID);
                        if (data != null)
                        {
                            SaveFeature(dataPath, data);
                            FeatureData = data;
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (IOException)
            {
                throw new Exception(EbayLang.FileLoading);
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                FileLock.Set();
            }
        }
    }
}
