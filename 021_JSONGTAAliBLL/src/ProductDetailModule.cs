/*
 * Keeps, per shop, an observable cache of product detail modules that mirrors the local database
 * and can be synced with the online API. The constructor starts GetLocalAllDetailModule on a
 * thread-pool delegate, which fills ProductDetailModuleInfos from the DAL and then sets
 * loadingDataEvent; GetOnlineAllModules waits on that event before comparing against the online
 * list. A sync deletes cached modules missing online, then writes each online module to the DAL
 * and, only after success, to the cache. Cache changes go through the base class's Send, and the
 * ItemAdding handler turns an add of an already cached Id into an in-place replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
    using JSON.GTA.BLL;
    using Entity = JSON.GTA.Ali.Entity;
    using API = JSON.GTA.Ali.API;
    using DAL = JSON.GTA.Ali.DAL;
    using JSON.GTA.ComponentModel;

    public class ProductDetailModule:BaseBll
    {
        private API.IProductDetailModule moduleAPI = null;
        private DAL.IProductDetailModuleDAL moduleDAL = null;


        AsyncObservableCollection<Entity.ProductDetailModuleInfo> productDetailModuleInfos;
        public AsyncObservableCollection<Entity.ProductDetailModuleInfo> ProductDetailModuleInfos
        {
            get { return productDetailModuleInfos; }
            // Assigned only by GetLocalAllDetailModule; the setter raises change notification so
            // bindings pick up the new collection.
            private set { productDetailModuleInfos = value;OnPropertyChanged("ProductDetailModuleInfos"); }
        }

        /// <summary>
        /// Reset while the local load runs and set in its finally block, so waiters are released
        /// even when loading fails.
        /// </summary>
        public System.Threading.ManualResetEvent loadingDataEvent = new System.Threading.ManualResetEvent(false);

        /// <summary>
        /// Private, so instances come only from EnsureInstance. IsLoadingData is set before the
        /// asynchronous load starts. The delegate is passed as state so the callback can call
        /// EndInvoke, where an exception from the load is rethrown.
        /// </summary>
        private ProductDetailModule(JSON.GTA.Entity.OnlineShop shop)
        {
            this.CurrentShop = shop;
            this.moduleAPI = API.ProductDetailModuleQmApi.Current(this.CurrentShop);
            this.moduleDAL = DAL.DALFactory.EnsureInstance.CreateProductDetailModuleDAL(this.CurrentShop);

            Action InitAction = GetLocalAllDetailModule;
            AsyncCallback backCallback = (result) => { (result.AsyncState as Action).EndInvoke(result); };

            IsLoadingData = true;
            InitAction.BeginInvoke(backCallback, InitAction);
        }

        /// <summary>
        /// Keyed by ShopId; a later call with a shop of the same ShopId gets the first instance,
        /// which was built with the first shop object.
        /// </summary>
        static Dictionary<long, ProductDetailModule> instances;
        public static ProductDetailModule EnsureInstance(JSON.GTA.Entity.OnlineShop shop)
        {
            if (instances == null)
            {
                instances = new Dictionary<long, ProductDetailModule>();
            }

            if (!instances.ContainsKey(shop.ShopId))
            {
                ProductDetailModule m = new ProductDetailModule(shop);
                instances.Add(shop.ShopId, m);
                return m;
            }
            else
            {              
                return instances[shop.ShopId]; ;
            }
        }

        /// <summary>
        /// Runs through Send; the collection's ItemAdding handler decides whether this becomes an
        /// add or a replacement.
        /// </summary>
        void EnsureToCacheModules(object moduleInfo)
        {
            ProductDetailModuleInfos.Add(moduleInfo as Entity.ProductDetailModuleInfo);
        }

        /// <summary>
        /// Ignores null, then hands the object overload to Send together with the item.
        /// </summary>
        void EnsureToCacheModules(Entity.ProductDetailModuleInfo moduleInfo)
        {
            if (moduleInfo != null)
            {
                this.Send(this.EnsureToCacheModules, moduleInfo);
            }
        }

        void RemoveFromCache(Entity.ProductDetailModuleInfo removeModule)
        {
            if (removeModule != null)
            {
                this.Send(this.RemoveFromCache, removeModule);
            }
        }

        /// <summary>
        /// The module must be cached: the ItemAdding handler treats -1 as not found, and RemoveAt
        /// would throw on it.
        /// </summary>
        void RemoveFromCache(object removeModule)
        {
            Entity.ProductDetailModuleInfo removeDetailModule = removeModule as Entity.ProductDetailModuleInfo;
            int i = this.ProductDetailModuleInfos.IndexOf(m => m.Id == removeDetailModule.Id);
            this.ProductDetailModuleInfos.RemoveAt(i);
        }

        /// <summary>
        /// Decides by Id whether the DAL updates or adds the module, and touches the cache only
        /// after the DAL reports success, so a rejected write leaves the cache unchanged and
        /// returns false.
        /// </summary>
        bool EnsureLocalLatest(Entity.ProductDetailModuleInfo newModule)
        {
            if (ProductDetailModuleInfos.FirstOrDefault(m => m.Id == newModule.Id) != null)
            {
                //存在
                if (this.moduleDAL.Update(newModule))
                {
                    EnsureToCacheModules(newModule);
                    return true;
                }
            }
            else
            {
                if (moduleDAL.Add(newModule))
                {
                    EnsureToCacheModules(newModule);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        bool isLoadingData = true;
        public bool IsLoadingData
        {
            get { return isLoadingData; }
            // Raises notification only on an actual change.
            set { if (isLoadingData != value) { isLoadingData = value; OnPropertyChanged("IsLoadingData"); } }
        }

        //从本地数据库里获得
        void GetLocalAllDetailModule()
        {
            // Runs on the thread-pool thread started by the constructor.
            loadingDataEvent.Reset();
            IsLoadingData = true;
            try
            {
                IEnumerable<Entity.ProductDetailModuleInfo> modules = moduleDAL.GetAllModules();
                // The collection is bound to the application's synchronization context, and the
                // ItemAdding handler is attached only after the initial modules are in.
                ProductDetailModuleInfos = new AsyncObservableCollection<Entity.ProductDetailModuleInfo>(modules, AppContext.asyncOperation.SynchronizationContext);


                ProductDetailModuleInfos.ItemAdding += cacheModules_ItemAdding;
            }
            catch
            {
                throw;
            }
            finally
            {
                // If the DAL threw, an empty collection is created so later users never find it
                // null; the event is then set and listeners notified before the exception
                // propagates.
                if (ProductDetailModuleInfos == null)
                {
                    ProductDetailModuleInfos = new AsyncObservableCollection<Entity.ProductDetailModuleInfo>(AppContext.asyncOperation.SynchronizationContext);
                    this.ProductDetailModuleInfos.ItemAdding += cacheModules_ItemAdding;
                }
                loadingDataEvent.Set();
                IsLoadingData = false;
                OnLoadedModules();
            }
        }


        public void GetOnlineAllModules()
        {
            IsLoadingData = true;
            try
            {
                // Blocks the calling thread until the local load has finished, so the comparison
                // below sees the loaded cache.
                loadingDataEvent.WaitOne();
                IList<Entity.ProductDetailModuleInfo> moduleAPIList = moduleAPI.GetAll();

                // Deletions are gathered first so the cache is not changed while it is being
                // enumerated; a module leaves the cache only if the DAL delete succeeds.
                IList<Entity.ProductDetailModuleInfo> deleteModules = new List<Entity.ProductDetailModuleInfo>();
                foreach (var item in this.ProductDetailModuleInfos)
                {
                    if (moduleAPIList.FirstOrDefault(m => m.Id == item.Id) == null)
                    {
                        deleteModules.Add(item);
                    }
                }

                foreach (var item in deleteModules)
                {
                    if (moduleDAL.Del(item))
                    {
                        RemoveFromCache(item);
                    }
                }

                foreach (var item in moduleAPIList)
                {
                    this.EnsureLocalLatest(item);
                }

                IsLoadingData = false;

                OnLoadedModules();
            }
            catch
            {
                throw;
            }
            finally
            {
                IsLoadingData = false;
                OnLoadedModules();
            }
        }


        /// <summary>
        /// Raised after the local load and after an online sync.
        /// </summary>
        public event EventHandler LoadedOrders;
        //载入信息时发生
        void OnLoadedModules()
        {
            if (LoadedOrders != null)
            {
                LoadedOrders(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Locks the collection while searching, then replaces the entry with the same Id and sets
        /// Cancel, so an Id is not cached twice.
        /// </summary>
        void cacheModules_ItemAdding(object sender, ComponentModel.ItemAddingEventArgs<Entity.ProductDetailModuleInfo> e)
        {
            lock (ProductDetailModuleInfos)
            {
                int i = this.ProductDetailModuleInfos.IndexOf(m => m.Id == e.AddingItem.Id);
                if (i != -1)
                {
                    this.ProductDetailModuleInfos[i] = e.AddingItem;
                    e.Cancel = true;
                }
            }
        }
    }
}
