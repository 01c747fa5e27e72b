/*
 * Keeps one marketing model per shop and serves the promotion management screen. Promotions saved
 * in the shop's local store are loaded into Promotions and tallied into status categories.
 * Downloads, creation, product removal and restocking go to the shop's gateway API and then update
 * the local store and list. Category counts are recomputed by ReCount after each load or create,
 * so any path that changes the statuses in Promotions needs to call it. Product templates live as
 * one XML file per Guid under the platform's setting folder and are mirrored in MarketTemps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 店铺营销活动的业务处理（营销活动管理界面的数据源）：本地保存的活动按状态分类，
    /// 从线上下载活动、新建活动、删除活动中已下架的商品、给单品折扣活动补库存，以及收藏的营销产品模板。
    /// </summary>
    public class MarketingBLL : JSON.GTA.ControlLibrary.ProcessViewModelBase
    {
        /// <summary>
        /// Keyed by ShopId and guarded by locking this dictionary. Entries are never removed, so
        /// each shop keeps its instance for the life of the process.
        /// </summary>
        private static readonly Dictionary<long, MarketingBLL> _instances = new Dictionary<long, MarketingBLL>();

        private readonly OnlineShop _shop;
        private readonly IMarketingDAL _dal;
        private readonly string _templatePath;
        private Category _selectedCategory;
        private bool _hasSell;

        private MarketingBLL(OnlineShop shop)
        {
            _shop = shop;
            _dal = DALFactory.EnsureInstance.CreateMarketingDAL(shop);
            // Index 0 is the all-promotions category with a null status, followed by the four
            // statuses. The constructor selects index 0 by default.
            Categories = new[] { new Category(null) }
                .Concat(new[] { PromotionStatus.NotStarted, PromotionStatus.Ongoing, PromotionStatus.Invalid, PromotionStatus.Finished }.Select(s => new Category(s)))
                .ToArray();
            _selectedCategory = Categories[0];
            // Promotions must be loaded before ReCount, which tallies the categories from this
            // list.
            Promotions = new ObservableCollection<MarketingPromotion>(_dal.GetPromotions());
            ReCount();

            // Templates are read from this folder only here; later changes go through SaveData and
            // DeleteFilterFile.
            _templatePath = Path.Combine(OnlineShop.GetPlatformSettingPath(shop.ShopType), "MarketTemplate");
            MarketTemps = new ObservableCollection<PromotionProductTemplate>(ReadTemplates());
        }

        /// <summary>
        /// 店铺的营销业务（每个店铺一个）
        /// </summary>
        public static MarketingBLL EnsureInstance(OnlineShop shop)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            lock (_instances)
            {
                MarketingBLL instance;
                // Creation happens inside the lock, so two threads asking for the same shop share
                // one instance.
                if (!_instances.TryGetValue(shop.ShopId, out instance))
                    _instances[shop.ShopId] = instance = new MarketingBLL(shop);
                return instance;
            }
        }

        #region 属性

        public event EventHandler<ChangedEventArgs<Category>> SelectedCategoryChanged;

        /// <summary>
        /// 全部、未开始、进行中、已暂停、已结束
        /// </summary>
        public Category[] Categories { get; private set; }

        public Category SelectedCategory
        {
            get { return _selectedCategory; }
            set
            {
                // Compared by reference. Only a real change raises PropertyChanged and then
                // SelectedCategoryChanged, which carries the new category and the one it replaced.
                if (_selectedCategory != value)
                {
                    var old = _selectedCategory;
                    _selectedCategory = value;
                    OnPropertyChanged("SelectedCategory");
                    var handler = SelectedCategoryChanged;
                    if (handler != null)
                        handler(this, new ChangedEventArgs<Category>(value, old));
                }
            }
        }

        /// <summary>
        /// 本地保存的活动
        /// </summary>
        public ObservableCollection<MarketingPromotion> Promotions { get; private set; }

        /// <summary>
        /// 收藏的营销产品模板
        /// </summary>
        public ObservableCollection<PromotionProductTemplate> MarketTemps { get; private set; }

        /// <summary>
        /// 只给商品自身有库存的 SKU 设置活动库存（其余 SKU 的活动库存为 0）
        /// </summary>
        public bool HasSell
        {
            get { return _hasSell; }
            set
            {
                if (_hasSell != value)
                {
                    _hasSell = value;
                    OnPropertyChanged("HasSell");
                }
            }
        }

        #endregion

        /// <summary>
        /// 活动是否属于当前选择的分类
        /// </summary>
        public bool Filter(object item)
        {
            var promotion = item as MarketingPromotion;
            // Works as a collection view predicate: non-promotion items are rejected, and a null
            // or all category lets every promotion through.
            return promotion != null && (SelectedCategory == null || SelectedCategory.Accept(promotion));
        }

        /// <summary>
        /// 下载这些类型的线上活动，替换本地保存的同类活动
        /// </summary>
        public void Download(PromotionType[] types)
        {
            if (types == null || types.Length == 0)
                return;
            var api = MarketingQmApi.Current(_shop);
            var promotions = new List<MarketingPromotion>();
            foreach (var type in types)
            {
                WaitMessage = "正在下载" + type.GetDisplayName() + "活动...";
                promotions.AddRange(api.GetPromotions(type));
            }
            // Promotions of all types are gathered before one replace call, so a failing download
            // throws before the local store is touched. Reload then rebuilds the list and the
            // counts.
            _dal.ReplacePromotions(types, promotions);
            Reload();
        }

        /// <summary>
        /// 新建活动（isEdit 且商品设置属于已有活动时改写该活动），并把商品设置交给线上；返回是否成功，promotionId 为活动编号
        /// </summary>
        public bool Create(string name, DateTime startTime, DateTime endTime, bool isEdit, PromotionProduct products, out long? promotionId)
        {
            promotionId = null;
            // Validation throws ArgumentException carrying the message for the user, rather than
            // returning false.
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("请输入活动名称");
            if (endTime <= startTime)
                throw new ArgumentException("活动结束时间必须晚于开始时间");
            if (products != null && !string.IsNullOrEmpty(products.Error))
                throw new ArgumentException(products.Error);

            var api = MarketingQmApi.Current(_shop);
            // Editing reuses the product set's existing promotion id when it is positive;
            // otherwise a new product-discount promotion is created online.
            long id = isEdit && products != null && products.PromotionId > 0
                ? products.PromotionId.Value
                : api.CreatePromotion(name, startTime, endTime, PromotionType.ProductDiscount);
            promotionId = id;
            // A non-positive id means creation failed, and promotionId still carries that id back
            // to the caller.
            if (id <= 0)
                return false;
            if (products != null && products.ProductObjects != null && products.ProductObjects.Count > 0)
                api.SavePromotionProducts(id, products);

            var promotion = Promotions.FirstOrDefault(p => p.PromotionId == id) ?? new MarketingPromotion { PromotionId = id, MarketingType = PromotionType.ProductDiscount };
            promotion.PromotionName = name;
            promotion.StartTime = startTime;
            promotion.EndTime = endTime;
            // Status is inferred locally from the start time only, whatever the end time. Starting
            // tomorrow gives NotStarted; a start time already passed gives Ongoing.
            promotion.Status = startTime > DateTime.Now ? PromotionStatus.NotStarted : PromotionStatus.Ongoing;
            promotion.ProductCount = products == null || products.ProductObjects == null ? 0 : products.ProductObjects.Count;
            _dal.Save(promotion);
            // Replaces the entry with the same PromotionId, so an edit does not duplicate the row.
            // ReCount follows because the status may have changed.
            Promotions.InsertOrReplaceForThread(promotion, (a, b) => a.PromotionId == b.PromotionId);
            ReCount();
            return true;
        }

        /// <summary>
        /// 已有活动的商品设置（编辑活动时）
        /// </summary>
        public PromotionProduct GetPromotionProducts(MarketingPromotion promotion)
        {
            return MarketingQmApi.Current(_shop).GetPromotionProducts(promotion.PromotionId);
        }

        /// <summary>
        /// 从活动中删除一个商品
        /// </summary>
        public void DeletePromotionProduct(long? promotionId, StorePromProduct product)
        {
            // Does nothing when the promotion id, the product or its id is missing.
            if (promotionId == null || product == null || product.ProductId == null)
                return;
            MarketingQmApi.Current(_shop).DeletePromotionProducts(promotionId.Value, new[] { product.ProductId.Value });
            var promotion = Promotions.FirstOrDefault(p => p.PromotionId == promotionId);
            // Only the local count is adjusted, and it never goes below zero. Categories are not
            // recounted because the status is unchanged.
            if (promotion != null && promotion.ProductCount > 0)
            {
                promotion.ProductCount--;
                _dal.Save(promotion);
            }
        }

        /// <summary>
        /// 删除这些活动中已经下架的商品
        /// </summary>
        public void DeletePromotionProducts(MarketingPromotion[] promotions)
        {
            var api = MarketingQmApi.Current(_shop);
            foreach (var promotion in promotions)
            {
                var products = api.GetPromotionProducts(promotion.PromotionId);
                // Only offline products that have an id are removed. For example, 10 products with
                // 3 offline leave a local count of 7.
                long[] offline = products.ProductObjects.Where(p => p.IsOffline && p.ProductId != null).Select(p => p.ProductId.Value).ToArray();
                // Promotions with no offline products are neither changed online nor saved
                // locally.
                if (offline.Length > 0)
                {
                    api.DeletePromotionProducts(promotion.PromotionId, offline);
                    promotion.ProductCount = products.ProductObjects.Count - offline.Length;
                    _dal.Save(promotion);
                }
            }
        }

        /// <summary>
        /// 给这些活动的每个商品 SKU 的活动库存加上 count（HasSell 时商品自身无库存的 SKU 不加）
        /// </summary>
        public void BatchRestock(MarketingPromotion[] promotions, int count)
        {
            var api = MarketingQmApi.Current(_shop);
            foreach (var promotion in promotions)
            {
                WaitMessage = "正在给[" + promotion.PromotionName + "]补库存...";
                var products = api.GetPromotionProducts(promotion.PromotionId);
                // Products without an SKU inventory list are skipped. Each remaining SKU's
                // quantity is raised in place on the fetched set.
                foreach (var sku in products.ProductObjects.Where(p => p.SkuInventoryList != null).SelectMany(p => p.SkuInventoryList))
                {
                    // With HasSell on, only SKUs that the product itself has stock for are raised.
                    // For example, a count of 50 turns a quantity of 20 into 70.
                    if (!HasSell || sku.HasSell)
                        sku.Quantity += count;
                }
                // The whole fetched product set is written back, with one save per promotion.
                api.SavePromotionProducts(promotion.PromotionId, products);
            }
        }

        #region 营销产品模板

        /// <summary>
        /// 保存（Guid 相同时覆盖）营销产品模板
        /// </summary>
        public bool SaveData(PromotionProductTemplate template)
        {
            // An empty Guid marks a new template. The assigned Guid names its file, so saving
            // again with the same Guid overwrites that file.
            if (template.Guid == Guid.Empty)
                template.Guid = Guid.NewGuid();
            Directory.CreateDirectory(_templatePath);
            template.Serialize(Path.Combine(_templatePath, template.Guid + ".xml"), SerializeType.Xml);
            MarketTemps.InsertOrReplaceForThread(template, (a, b) => a.Guid == b.Guid);
            // Failures surface as exceptions from the directory or serialization calls rather than
            // as false.
            return true;
        }

        /// <summary>
        /// 删除营销产品模板
        /// </summary>
        public bool DeleteFilterFile(Guid guid)
        {
            // File.Delete does not throw when the file is already gone, so the list entry is still
            // removed.
            File.Delete(Path.Combine(_templatePath, guid + ".xml"));
            MarketTemps.RemoveForThread(t => t.Guid == guid);
            return true;
        }

        private IEnumerable<PromotionProductTemplate> ReadTemplates()
        {
            // Lazy: runs when the constructor builds MarketTemps, and a missing folder yields no
            // templates.
            if (!Directory.Exists(_templatePath))
                yield break;
            foreach (string file in Directory.GetFiles(_templatePath, "*.xml"))
            {
                PromotionProductTemplate template = null;
                try
                {
                    // A file that fails with InvalidOperationException leaves template null and is
                    // skipped. Any other exception propagates out of the enumeration.
                    template = file.Deserialize<PromotionProductTemplate>(SerializeType.Xml);
                }
                catch (InvalidOperationException)
                {
                }
                if (template != null)
                    yield return template;
            }
        }

        #endregion

        private void Reload()
        {
            // Clears and refills in place, so bindings to Promotions keep the same collection
            // object.
            Promotions.ClearForThread();
            foreach (var promotion in _dal.GetPromotions())
                Promotions.AddForThread(promotion);
            ReCount();
        }

        private void ReCount()
        {
            // Each category counts the promotions it accepts. For example, 5 promotions with 2
            // ongoing give the all category 5 and Ongoing 2.
            foreach (var category in Categories)
                category.Count = Promotions.Count(category.Accept);
        }

        /// <summary>
        /// 活动的状态分类
        /// </summary>
        public class Category : INotifyPropertyChanged
        {
            private int _count;

            /// <param name="status">分类的状态；为空时是全部活动</param>
            public Category(PromotionStatus? status)
            {
                Status = status;
                // A null status yields the all-promotions title; other titles come from the
                // status's display name.
                Title = status == null ? "全部活动" : status.Value.GetDisplayName();
            }

            public PromotionStatus? Status { get; private set; }

            public string Title { get; private set; }

            public int Count
            {
                get { return _count; }
                set
                {
                    // Notifies only when the count actually changes.
                    if (_count != value)
                    {
                        _count = value;
                        OnPropertyChanged("Count");
                    }
                }
            }

            public bool Accept(MarketingPromotion promotion)
            {
                // A null status accepts every promotion; otherwise the promotion's status must
                // equal it.
                return Status == null || promotion.Status == Status;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
