/*
 * Keeps one ProductBLL per OnlineShop, created on demand by CreateInstances and reused for the
 * life of the process, each with its own store, online API and shop logic. Datas is the in-memory
 * list the product page binds to: UpdateEnableProducts replaces it, while SaveProduct and
 * BatchSaveAs change it in place through thread-aware helpers and create it when nothing was
 * loaded yet. UploadProduct, UpdateOnlineProduct and BatchUpdateProduct all end in SaveProduct,
 * which stamps LocaUpdateTime and picks insert or update.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.IDAL;

namespace JSON.GTA.Wish.BLL
{
    /// <summary>
    /// 产品管理：本地产品库（IProductDAL）与线上产品（ProductAPI）之间的保存、发布、更新、下载；每个店铺一个实例
    /// </summary>
    public partial class ProductBLL : BaseBLL
    {
        /// <summary>
        /// Keyed by the shop object and locked on itself, so two threads asking for the same shop
        /// get the same instance.
        /// </summary>
        private static readonly Dictionary<OnlineShop, ProductBLL> _instances = new Dictionary<OnlineShop, ProductBLL>();

        private readonly IProductDAL _dal;
        private readonly ProductAPI _api;
        private readonly ShopBLL _shopBLL;

        private ProductBLL(OnlineShop currentShop)
            : base(currentShop)
        {
            _dal = DALFactory.CreateProductDAL(currentShop);
            _api = new ProductAPI();
            _shopBLL = ShopBLL.CreateInstance(currentShop);
        }

        public static ProductBLL CreateInstances(OnlineShop currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("currentShop");
            ProductBLL instance;
            lock (_instances)
            {
                if (!_instances.TryGetValue(currentShop, out instance))
                {
                    instance = new ProductBLL(currentShop);
                    _instances[currentShop] = instance;
                }
            }
            return instance;
        }

        private ObservableCollection<WishProduct> _datas;
        /// <summary>
        /// 启用账号的本地产品
        /// </summary>
        public ObservableCollection<WishProduct> Datas
        {
            get { return _datas; }
            private set { if (_datas != value) { _datas = value; OnPropertyChanged("Datas"); } }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set { if (_isWaiting != value) { _isWaiting = value; OnPropertyChanged("IsWaiting"); } }
        }

        public ProductCategoryBLL ProductCategoryBLL
        {
            // Each read calls ProductCategoryBLL.CreateInstance for the current shop.
            get { return ProductCategoryBLL.CreateInstance(CurrentShop); }
        }

        /// <summary>
        /// 重新读取这些账号的本地产品
        /// </summary>
        public void UpdateEnableProducts(WishShop[] shops)
        {
            WishProduct[] products = _dal.GetAllProduct(shops);
            foreach (WishProduct product in products)
            {
                // Products are bound to the shop objects passed in, matched by ShopSeqID; a
                // product with no shop or no match keeps its own Shop.
                product.Shop = shops.FirstOrDefault(s => s.ShopSeqID == product.Shop?.ShopSeqID) ?? product.Shop;
            }
            // Datas is replaced by a new collection rather than refilled, so bindings see a single
            // change.
            Datas = new ObservableCollection<WishProduct>(products);
        }

        /// <summary>
        /// 保存到本地产品库（新产品新增，已有的更新），并更新内存中的列表
        /// </summary>
        public bool SaveProduct(WishProduct product, bool isReplace = true)
        {
            // The local update time is set even when the save then fails.
            product.LocaUpdateTime = DateTime.Now;
            // A ProductSeqID above 0 means the product is already stored, so it is updated; 0
            // inserts it.
            bool saved = product.ProductSeqID > 0 ? _dal.UpdateProduct(product) : _dal.SaveProduct(product);
            if (saved && isReplace)
            {
                if (Datas == null)
                    Datas = new ObservableCollection<WishProduct>();
                // Replaces the entry with the same ProductSeqID, or adds one; with isReplace false
                // only the store is written.
                Datas.InsertOrReplaceForThread(product, (x, y) => x.ProductSeqID == y.ProductSeqID);
            }
            return saved;
        }

        /// <summary>
        /// 发布新产品到线上，成功后以线上的产品号保存到本地
        /// </summary>
        public void UploadProduct(WishProduct product, WishShop shop)
        {
            product.Shop = shop;
            // If CreateProduct throws, nothing is saved here, though product.Shop has already been
            // set.
            _api.CreateProduct(product, shop);
            product.ProductLocaStatus = WSProductLocalStatus.None;
            SaveProduct(product);
        }

        /// <summary>
        /// 把本地的修改更新到线上，成功后保存到本地
        /// </summary>
        public void UpdateOnlineProduct(WishProduct product, WishShop shop)
        {
            _api.UpdateProduct(product, shop);
            product.ProductLocaStatus = WSProductLocalStatus.None;
            SaveProduct(product);
        }

        /// <summary>
        /// 批量另存（复制到本账号的产品）
        /// </summary>
        /// <summary>
        /// Keeps the products the batch edit changed: each is saved in the store, and one that
        /// matched its online copy is marked changed.
        /// </summary>
        public void BatchUpdateProduct(WishProduct[] products)
        {
            foreach (WishProduct product in products)
            {
                // Only None becomes Changed; New or PublishFail keep their status, so those
                // products still count as unpublished or failed.
                if (product.ProductLocaStatus == WSProductLocalStatus.None)
                    product.ProductLocaStatus = WSProductLocalStatus.Changed;
                SaveProduct(product);
            }
        }

        public void BatchSaveAs(WishProduct[] products)
        {
            // Products are added to Datas as passed, with no check for ones already in it.
            _dal.SaveProducts(products);
            if (Datas == null)
                Datas = new ObservableCollection<WishProduct>();
            Datas.AddRangeForThread(products);
        }
    }
}
