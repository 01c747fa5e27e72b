/*
 * Gives per-shop access to product categories and their attributes by combining a local store (the
 * DAL) with an online API. EnsureInstance keeps one instance per shop type and shop name in a
 * static table. The constructor loads the used-category list from settings and subscribes to
 * setting changes, so that later used categories are placed at the front of that list. The Get
 * methods return local data first. When local data is empty they fetch online and wait for the
 * result, and when SyncLog reports the data as stale they queue a GTATask on TaskEngine to refresh
 * it in the background. The online methods record their sync time in SyncLog, which is what later
 * staleness checks read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Tasks;

using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Ali.DALFactory;
using JSON.GTA.Ali.AliFactory;

namespace JSON.GTA.Ali.BLL
{
    using Ali = JSON.GTA.Ali.Entity;

    public class ProductCategory
    {
        #region Variables
        /// <summary>
        /// Static and shared by all shops. The key is the shop type's string followed by the shop
        /// name, and all access goes through EnsureInstance under a lock.
        /// </summary>
        static Hashtable instances = new Hashtable();
        private IProductCategory productCategoryDAL;
        private IProductCategoryAPI productCategoryAPI;
        #endregion

        #region Construction

        /// <summary>
        /// Private, so instances only come from EnsureInstance. The DAL must be created before
        /// ReadUsedCategories runs, because that call looks categories up through it.
        /// </summary>
        private ProductCategory(ONLINE_SHOP shop)
        {
            CurrentShop = shop;
            productCategoryDAL = DALFactory.CreateProductCategoryDAL(shop);
            productCategoryAPI = APIFactory.CreateProductCategoryAPI(shop);
            // set AppContext.Culture
            RSBll.Culture = AppContext.Culture;

            AliSetting.Default.PropertyChanged += Default_PropertyChanged;
            ReadUsedCategories();
        }

        /// <summary>
        /// Parses each settings key with long.Parse and skips IDs already in the list. Each
        /// remaining ID is looked up locally and appended, and IDs with no local category are
        /// skipped without error. Example: settings ["5","7","5"] where 7 is not stored locally
        /// gives [category 5]. The result stays null if the setting holds no keys and the list was
        /// never created. Repeated calls only add to the list.
        /// </summary>
        public IList<Ali.AliProductCategory> ReadUsedCategories()
        {
            if (AliSetting.Default.UsedCategories != null)
            {
                for (int i = 0; i < AliSetting.Default.UsedCategories.Count; i++)
                {
                    if (UsedProductCategories == null)
                    {
                        UsedProductCategories = new List<Ali.AliProductCategory>();
                    }

                    var categoryKey = AliSetting.Default.UsedCategories[i];
                    long categoryId = long.Parse(categoryKey);
                    // A linear scan of the current list, so a duplicate key in the settings is
                    // added only once.
                    int existsCount = UsedProductCategories.Count(x => x.ID == categoryId);
                    if (existsCount <= 0)
                    {
                        var newCategory = productCategoryDAL.GetCategory(categoryId);
                        if (newCategory != null)
                        {
                            UsedProductCategories.Add(newCategory);
                        }
                    }
                }
            }
            return UsedProductCategories;
        }

        /// <summary>
        /// Reacts only to "UsedCategories", compared case-insensitively. Only index 0 of the
        /// setting is read, and a found category is inserted at the front, so the list stays
        /// ordered newest first. Other entries in the same change are not picked up here.
        /// </summary>
        void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, "UsedCategories", true) == 0)
            {
                if (UsedProductCategories == null)
                {
                    UsedProductCategories = new List<Ali.AliProductCategory>();
                }

                var categoryKey = AliSetting.Default.UsedCategories[0];
                long categoryId = long.Parse(categoryKey);

                int existsCount = UsedProductCategories.Count(x => x.ID == categoryId);
                if (existsCount > 0)
                {
                    //already exists
                    return;
                }

                var newCategory = productCategoryDAL.GetCategory(categoryId);
                if (newCategory != null)
                {
                    UsedProductCategories.Insert(0, newCategory);
                }
            }           
        }


        #region Propertys

        /// <summary>
        /// Null until at least one used category has been created or found.
        /// </summary>
        public IList<Ali.AliProductCategory> UsedProductCategories { get; set; }

        /// <summary>
        /// The lock makes the check and the insert one step, so concurrent callers for the same
        /// shop receive the same object. Example: type "Ali" with name "Shop1" uses the key
        /// "AliShop1".
        /// </summary>
        public static ProductCategory EnsureInstance(ONLINE_SHOP shop)
        {

            lock (instances)
            {
                var instKey = shop.SHOP_TYPE.ToString() + shop.SHOP_NAME;
                if (instances.ContainsKey(instKey))
                {
                    return instances[instKey] as ProductCategory;
                }
                else
                {
                    var newInst = new ProductCategory(shop);
                    instances[instKey] = newInst;
                    return newInst;
                }
            }
        }

        /// <summary>
        /// Set by the constructor, and replaced whenever an online method is given a shop. The
        /// instance still stays under its original key in the table.
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }
        #endregion

        #endregion

        #region Get Models
        public Ali.AliProductCategory GetLocal(long categoryId)
        {
            return productCategoryDAL.GetCategory(categoryId);
        }

        public IList<Ali.AliProductCategory> GetLocalChildCategorys(long categoryId)
        {
            return productCategoryDAL.GetChildCategorys(categoryId);
        }

        /// <summary>
        /// Returns null for a null category or a missing attribute file. Otherwise the file is read
        /// line by line, the lines are joined without line breaks, and the API parses the resulting
        /// JSON text.
        /// </summary>
        public Ali.ProductAttributeCollection GetLocalAttribute(Ali.AliProductCategory category)
        {
            if (category == null || !File.Exists(category.GetCategoryAttributeFile(CurrentShop)))
            {
                return null;
            }

            using (FileStream fs = new FileStream(category.GetCategoryAttributeFile(CurrentShop), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    string strJson = string.Empty;
                    while (sr.Peek() > -1)
                    {
                        string tempS = sr.ReadLine();
                        strJson += tempS;
                    }
                    sr.Close();
                    return productCategoryAPI.GetAttributes(category, strJson);
                }
            }
        }

        /// <summary>
        /// Its signature matches the Func used for background tasks. If the DAL reports that
        /// syncing the fetched children into local storage failed, the method returns null and
        /// writes no sync time. API exceptions propagate to the caller.
        /// </summary>
        public IList<Ali.AliProductCategory> GetOnlineChildCategorys(long categoryId, ONLINE_SHOP shop = null)
        {
            if (shop != null)
            {
                this.CurrentShop = shop;
                productCategoryAPI.CurrentShop = shop;
            }
            IList<Ali.AliProductCategory> categorys = null;
            try
            {
                categorys = productCategoryAPI.GetChildCategorys(categoryId);

                //make sure local storage sync
                if (!productCategoryDAL.EnsureChildCategoryLatest(categoryId, categorys))
                {
                    return null;
                }
            }
            catch
            {
                throw;
            }
            SyncLog log = SyncLog.GetInstance(CurrentShop);
            log.SetLastAsyncTime(SyncLogType.CategorySync, DateTime.Now, categoryId, SynlogScope.Platform, null, true);
            return categorys;
        }

        /// <summary>
        /// Used as the background task body by GetAllCategories. The whole online list is written
        /// to local storage before the AllCategorySync time is logged.
        /// </summary>
        public IList<Ali.AliProductCategory> GetAllOnlineCategories(ONLINE_SHOP shop = null)
        {
            if (shop != null)
            {
                this.CurrentShop = shop;
                productCategoryAPI.CurrentShop = shop;
            }
            var categorys = productCategoryAPI.GetAllCategories();
            //make sure local storage sync
            productCategoryDAL.AddAllCategories(categorys);

            SyncLog log = SyncLog.GetInstance(CurrentShop);
            log.SetLastAsyncTime(SyncLogType.AllCategorySync, DateTime.Now, SynlogScope.Platform, null, true);
            return categorys;
        }

        /// <summary>
        /// A null category returns null without logging. Otherwise the sync time is stored under
        /// category.ID, which GetCategoryAttributes later checks.
        /// </summary>
        public Ali.ProductAttributeCollection GetOnlineAttributes(Ali.AliProductCategory category, ONLINE_SHOP shop = null)
        {
            if (shop != null)
            {
                this.CurrentShop = shop;
                productCategoryAPI.CurrentShop = shop;
            }
            Ali.ProductAttributeCollection attrs = null;
            try
            {
                if (category != null)
                {
                    attrs = productCategoryAPI.GetAttributes(category);
                    
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                throw;
            }

            SyncLog log = SyncLog.GetInstance(CurrentShop);
            log.SetLastAsyncTime(SyncLogType.CategoryAttrSync, DateTime.Now, category.ID, SynlogScope.Platform, null, true);
            return attrs;
        }

        /// <summary>
        /// Always returns local data when any exists. Empty local data is fetched online
        /// synchronously and no task is created. Existing but stale data is returned right away,
        /// and a background task is queued whose later result the caller can follow through the out
        /// task.
        /// </summary>
        public IList<Ali.AliProductCategory> GetChildCategorys(Ali.AliProductCategory category, out GTATask task)
        {
            if (category == null)
            {
                task = null;
                return null;
            }

            var categorys = GetLocalChildCategorys(category.ID);

            //子分类不缓存数据，有效期00:00-23:59:59.999
            SyncLog log = SyncLog.GetInstance(CurrentShop);
            bool needSync = false;
            {
                needSync = (log.IsAsyncData(SyncLogType.CategorySync, category.ID, SynlogScope.Platform) == SynclogState.NeedSync) ? true : false;
            }
            if (categorys == null || categorys.Count <= 0)
            {
                task = null;
                //get from ali online synchronously, because less!
                categorys = GetOnlineChildCategorys(category.ID);
            }
            else if (needSync)
            {
                var taskName = RSBll.CategorySyncTaskName;
                if (category != null)
                {
                    // The task name shows the shop and the category name in the language of the
                    // current culture.
                    taskName = string.Format(RSBll.CategorySyncTaskName, CurrentShop, category.Names.GetTheLanguage(AppContext.Culture.Name));
                }
                else
                {
                    taskName = string.Format(RSBll.CategoryIDSyncTaskName, CurrentShop, category.ID);
                }

                // The argument order category.ID, CurrentShop must match the parameter order of
                // the Func.
                task = new GTATask(taskName, new Func<long, ONLINE_SHOP, IList<Ali.AliProductCategory>>(GetOnlineChildCategorys), false, false, category.ID, CurrentShop);
                TaskEngine.AddTask(task);
            }
            else
            {
                task = null;
            }

            return categorys;
        }

        /// <summary>
        /// Only leaf categories are handled; null or non-leaf categories return null with no task.
        /// Otherwise it follows the same three cases as GetChildCategorys: empty local data is
        /// fetched online at once, stale data is returned and refreshed by a queued task, and
        /// current data is returned as is.
        /// </summary>
        public Ali.ProductAttributeCollection GetCategoryAttributes(Ali.AliProductCategory category, out GTATask task)
        {
            if (category != null && category.Isleaf)
            {
                var attrs = GetLocalAttribute(category);

                SyncLog log = SyncLog.GetInstance(CurrentShop);
                bool needSync = false;
                {
                    needSync = (log.IsAsyncData(SyncLogType.CategoryAttrSync, category.ID, SynlogScope.Platform) == SynclogState.NeedSync) ? true : false;
                }
                if (attrs == null || attrs.Count <= 0)
                {
                    attrs = GetOnlineAttributes(category);
                    task = null;
                }
                else if (needSync)
                {
                    string taskName = RSBll.CategorySyncTaskName;
                    taskName = string.Format(RSBll.SyncCategoryAttrs, CurrentShop, category.Names.GetTheLanguage(AppContext.Culture.Name));

                    // The arguments category, CurrentShop match the parameter order of the Func.
                    task = new GTATask(taskName, new Func<Ali.AliProductCategory, ONLINE_SHOP, Ali.ProductAttributeCollection>(GetOnlineAttributes), false, false, category, CurrentShop);
                    TaskEngine.AddTask(task);
                }
                else
                {
                    task = null;
                }

                return attrs;
            }
            else
            {
                task = null;
                return null;
            }
        }

        /// <summary>
        /// The sync state and the ID of the last logged task both come from SyncLog, measured
        /// against AliSetting's AllCategorySyncTime. If local categories exist, a stale or loading
        /// state reuses or creates a background task, and the local list is returned unless
        /// onlyInTaskAndNoReturn is set. If none exist, the flag chooses between queuing a task and
        /// returning null, or fetching synchronously.
        /// </summary>
        public IList<Ali.AliProductCategory> GetAllCategories(out GTATask task, bool onlyInTaskAndNoReturn = false)
        {
            task = null;
            SyncLog log = SyncLog.GetInstance(CurrentShop);
            string taskid = "";
            SynclogState state;
            // Checking cache time when runing app, default 1 day 
            state = log.IsAsyncData(SyncLogType.AllCategorySync, SynlogScope.Platform, AliSetting.Default.AllCategorySyncTime, out taskid);
            if (productCategoryDAL.HasCategory())
            {
                if (state == SynclogState.NeedSync || state == SynclogState.IsLoading)
                {
                    // To avoid create duplicated task, check if SyncLog.AllCategorySync.taskID cannot find the task 
                    // in taskengine.tasks,create new task
                    if (!string.IsNullOrEmpty(taskid) && state == SynclogState.IsLoading && TaskEngine.Tasks[new Guid(taskid)] != null)
                    {
                        task = TaskEngine.Tasks[new Guid(taskid)];
                        //3 running do not need to re-run task. (task.State == TaskState.Running)
                        if (task.State == TaskState.Canceled || task.State == TaskState.Error || task.State == TaskState.Finished)
                        {
                            // set taskNotifyService null disable Throw exception for be handled by ofter method in other page/module.
                            task.SetMethodParas(false, CurrentShop);

                            // A finished, failed or canceled task is restarted in place, so the
                            // task ID already logged remains valid. A running task is left alone.
                            task.Restart();
                        }
                    }
                    // To avoid create duplicated task, initialize task and logs
                    else
                    {
                        var taskName = RSBll.AllCategorySyncTaskName;
                        task = new GTATask(taskName, new Func<ONLINE_SHOP, IList<Ali.AliProductCategory>>(GetAllOnlineCategories), false, false, CurrentShop);
                        // task id used for checking state
                        log.SetLastAsyncTaskID(SyncLogType.AllCategorySync, SynlogScope.Platform, task.TaskID.ToString());
                        TaskEngine.AddTask(task);
                    }
                }

                //For not wait , after page finish loading you can refresh to get the return.
                if (!onlyInTaskAndNoReturn)
                {
                    // This can be stale data while the task refreshes it, and callers load again
                    // later to see the update.
                    return productCategoryDAL.GetAllCategories();
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (onlyInTaskAndNoReturn)
                {
                    // Same reuse rule as above for the case where local storage is empty.
                    if (state == SynclogState.IsLoading && TaskEngine.Tasks[new Guid(taskid)] != null)
                    {
                        task = TaskEngine.Tasks[new Guid(taskid)];
                        //3 running do not need to re-run task. (task.State == TaskState.Running)
                        if (task.State == TaskState.Canceled || task.State == TaskState.Error || task.State == TaskState.Finished)
                        {
                            // set taskNotifyService null disable Throw exception for be handled by ofter method in other page/module.
                            task.SetMethodParas(false, CurrentShop);

                            task.Restart();
                        }
                        return null;
                    }
                    else
                    {
                        //状态是未查询，先加入任务
                        //为了不阻塞界面
                        var taskName = RSBll.AllCategorySyncTaskName;
                        task = new GTATask(taskName, new Func<ONLINE_SHOP, IList<Ali.AliProductCategory>>(GetAllOnlineCategories), false, false, CurrentShop);
                        log.SetLastAsyncTaskID(SyncLogType.AllCategorySync, SynlogScope.Platform, task.TaskID.ToString());
                        TaskEngine.AddTask(task);
                        return null;
                    }
                }
                else
                {
                    // Blocks until the full list is downloaded and stored. Passing null keeps
                    // CurrentShop unchanged.
                    return GetAllOnlineCategories(null);
                }
            }

        }

        #endregion
    }
}
