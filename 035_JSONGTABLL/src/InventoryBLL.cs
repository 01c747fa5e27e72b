/*
 * Wraps an inventory API client obtained from ApiClient with product, package, virtual SKU, stock
 * record and summary calls, most of which forward their arguments unchanged. It also keeps local
 * state: a page configuration stored as a text file under the settings path, and saved search
 * filters stored one XML file per Guid in an Inventory folder under the executable path. One
 * shared instance comes from EnsureInstance. Its constructor calls LoadFilterList(0), which sets
 * _directoryPath, so SaveData and DeleteFilterFile can rely on that path afterwards. The Filters
 * collection raises PropertyChanged when replaced and is changed through its ForThread helpers.
 * Excel export runs either through templates or through column mappings for purchase orders.
 */
#region

using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.Veltarix.API.Contract;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using NPOI.SS.UserModel;

#endregion

namespace JSON.GTA.BLL
{
    /// <summary>
    /// Single shared instance: the constructor is private and instances come only from
    /// EnsureInstance, so every caller shares one client and one Filters collection.
    /// </summary>
    public class InventoryBLL : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Fetched once in the constructor and used by every remote call below.
        /// </summary>
        private readonly InventoryClient _client;
        /// <summary>
        /// Created lazily by the first EnsureInstance call and kept for the life of the process.
        /// </summary>
        private static InventoryBLL instance;
        private ObservableCollection<FilterInfo> _filters;
        /// <summary>
        /// Null until LoadFilterList runs. It is set in the constructor, so after construction it
        /// points at the filter folder used by SaveData, GetFilterDatas and DeleteFilterFile.
        /// </summary>
        private string _directoryPath;
        #endregion
        #region  Actions
        /// <summary>
        /// 搜索栏切换条件事件
        /// </summary>
        public event EventHandler OnSelectFilterChange;
        #endregion

        #region Public Events

        /// <summary>
        ///     Property changed event handler
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        ///     Property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null, so the check skips the call instead of
            // throwing.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Constructors

        private InventoryBLL()
        {
            // Every remote method on this class goes through this one client.
            _client = ApiClient.GetInventoryClient();
            #region 初始化插入默认搜索条件
            // Goes through the property setter, so PropertyChanged fires, but nothing can have
            // subscribed yet during construction.
            this.Filters = new ObservableCollection<FilterInfo>();
            FilterInfo emptyfilter = FilterInfo.Empty;
            emptyfilter.FilterType = 0;
            this.Filters.InsertForThread(0, emptyfilter);
            // LoadFilterList(0) clears Filters and refills it. The end result is one default empty
            // filter first, followed by every stored filter of type 0.
            LoadFilterList(0);
            #endregion
        }

        #endregion

        #region 属性
        /// <summary>
        /// 搜索栏配置List
        /// </summary>
        public ObservableCollection<FilterInfo> Filters
        {
            get { return _filters; }
            set
            {
                // Reference comparison: assigning the same collection again raises no
                // notification, while any different instance, even with equal contents, does.
                if (_filters != value)
                {
                    _filters = value;
                    OnPropertyChanged("Filters");
                }
            }
        }
        #endregion

        #region PageMethod
        public static InventoryBLL EnsureInstance()
        {
            // The first call runs the constructor, which loads filters from disk; later calls
            // return the stored instance.
            if (instance == null)
                instance = new InventoryBLL();
            return instance;
        }

        public ListResult<Product> GetProducts(int pageIndex, int pageSize, string searchValue, ProductSortField sortField,
            OrderBy orderBy, FilterInfo filter,ProductFilterType filterType)
        {
            // Forwards paging, search, sort and filter arguments to the client unchanged.
            return _client.GetProductList(pageIndex, pageSize, searchValue, sortField, orderBy,filter,filterType);
        }

        /// <summary>
        /// 按照商品sku查询商品
        /// </summary>
        /// <param name="sku"></param>
        /// <returns></returns>
        public Product GetProductBySkuCode(string sku)
        {
            return _client.GetProductBySku2(sku);
        }

        /// <summary>
        /// 获取报关信息
        /// </summary>
        /// <param name="sku"></param>
        /// <returns></returns>
        public Product2 GetDeclareProduct(string sku)
        {
            // Null, empty or whitespace-only SKUs return null without any call to the client.
            if(string.IsNullOrWhiteSpace(sku))return null;
            return _client.GetDeclareProduct(sku);
        }

        /// <summary>
        /// Returns true only when the client save reports success. With a new SKU it adds directly.
        /// With an existing SKU, IsCover null asks the user, true overwrites without asking, and
        /// false returns false. For example, IsCover=false and an existing SKU "A1" gives false
        /// with no save.
        /// </summary>
        public bool AddProduct(Product product,bool? IsCover)
        {
            if (product != null)
            {
                // The duplicate check is by SKU only; a match decides between a plain add and an
                // overwrite of the stored record.
                var existPro = _client.GetProductBySku2(product.Sku);
                if (existPro == null)
                {
                    return _client.AddOrUpdateProduct(product);
                }
                else
                {
                    if (!IsCover.HasValue)
                    {
                        // Only when the caller gives no decision is the user asked; answering no
                        // falls through to the final false.
                        if (UserInterfaceFactory.Message.ConfirmYesNo("商家编码已存在，是否覆盖原来的？"))
                        {
                            return updatePro(product, existPro);
                        }
                    }
                    else
                    {
                        if (IsCover == true)
                        {
                            return updatePro(product, existPro);
                        }
                    }
                }
           }
           // Reached for a null product, a declined prompt, or IsCover explicitly false.
           return false;
        }

        /// <summary>
        /// 更新商品
        /// </summary>
        /// <param name="product"></param>
        /// <param name="ExistProduct"></param>
        /// <returns></returns>
        private bool updatePro(Product product, Product ExistProduct)
        {
            // Copies Id, SkuId and MemberId from the stored record onto the caller's object, so
            // the save carries the existing identifiers. The passed product is changed in place.
            product.Id = ExistProduct.Id;
            product.SkuId = ExistProduct.SkuId;
            product.MemberId = ExistProduct.MemberId;
            return _client.AddOrUpdateProduct(product);
        }

        /// <summary>
        /// 编辑商品
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public bool EditProduct(Product product)
        {
              return _client.AddOrUpdateProduct(product);
        }

        public Product SearchProduct(string sku)
        {
            // Unlike GetDeclareProduct, this uses IsNullOrEmpty, so a whitespace-only SKU is still
            // sent to the client.
            if (!string.IsNullOrEmpty(sku))
            {
                return _client.GetProductBySku2(sku);
            }
            return null;
        }

        public bool DeleteProducts(long productId)
        {
            return _client.DelProduct(productId);
        }

        public bool DeleteAllProducts()
        {
            return _client.DelAllProduct();
        }

        public bool MoveToCategory(long[] productIds, int categoryId)
        {
            // The client takes the category first and the ids second, the reverse of this method's
            // parameters.
            return _client.MoveToCategory(categoryId, productIds);
        }

        /// <summary>
        /// A missing file yields defaults of 100 rows per page and DESC ordering, with OrderByName
        /// left null. A file that exists but fails to deserialize is not caught here.
        /// </summary>
        public InventoryPageConfig ReadPageConfig()
        {
            string filePath = GetPageFilePath();
            if (File.Exists(filePath))
            {
                return ContractHelper.Deserialize<InventoryPageConfig>(File.ReadAllText(filePath));
            }
            else
            {
                return new InventoryPageConfig
                           {
                               PageSize = 100,
                               OrderByType = OrderBy.DESC.ToString()
                           };
            }
        }

        public void SavePageConfig(InventoryPageConfig pageConfig)
        {
            string filePath = GetPageFilePath();
            // File.WriteAllText replaces any earlier content, so each save holds only the latest
            // configuration.
            File.WriteAllText(filePath, ContractHelper.Serialize(pageConfig));
        }

        private string GetPageFilePath()
        {
            // Read and save share this one path, so a saved config is what the next ReadPageConfig
            // returns.
            return Path.Combine(AppUtility.SettingsPath, "InventoryPageConfig.txt");
        }

        public ListResult<PackageDetail> GetPackageProductList(long productId, int pageIndex)
        {
            // Package contents are always fetched 20 at a time in descending order, whatever the
            // caller's page settings.
            int pageSize = 20;
            var orderBy = OrderBy.DESC;
            return _client.GetPackageProductsByProductId(pageIndex, pageSize, productId, orderBy);
        }

        public void GetPackageOnlineLogistics(Package[] packages)
        {
        }

        public bool UpdatePackageCost(Package package)
        {
            // The update is keyed by the package's logistics number, not its id; only the cost
            // value is sent.
            return _client.UpdatePackageCost(package.LogisticsNo, package.LogisticsCosts);
        }

        public bool DeletePackageById(long packageId)
        {
            return _client.DelPackage(packageId);
        }

        public bool DeletePackageByIds(long[] packageIds)
        {
            return _client.DelPackages(packageIds);
        }

        public bool DeletePackageDetail(long packageId, long packageProductId)
        {
            return _client.DelPackageProduct(packageId, packageProductId);
        }

        public Package GetPackage(long packageId)
        {
            return _client.GetPackage(packageId);
        }

        public ListResult<Package> GetPackageList(int pageIndex, int pageSize, string searchValue, OrderBy orderBy)
        {
            return _client.GetPackageList(pageIndex, pageSize, searchValue, orderBy);
        }
        public ListResult<Package> GetPackageList2(int pageIndex, int pageSize,PackageFilterType filterType, string searchValue, PackageOrderType orderType, OrderBy orderBy)
        {
            // Reorders the arguments to match the client signature: order type and direction come
            // before filter type and search text.
            return _client.GetPackageList2(pageIndex, pageSize, orderType, orderBy, filterType, searchValue);
        }

        public bool DeleteVirtualSku(long id)
        {
            return _client.DelVirtualSku(id);
        }

        public bool AddOrUpddateVirtualSku(VirtualSku sku)
        {
            return _client.AddOrUpddateVirtualSku(sku);
        }

        public bool IsExistSku(string sku)
        {
            return _client.IsExistSku(sku);
        }

        public VirtualSku[] GetVirtualSkuList(long productId)
        {
            return _client.GetVirtualSkuList(productId);
        }

        public bool ExistImportNo(string importNo)
        {
            return _client.ExistImportNo(importNo);
        }

        #region 导入

        /// <summary>
        /// One static list shared by all readers through ProductSortFieldItems; an item added or
        /// removed by any caller is seen everywhere.
        /// </summary>
        public static readonly List<ProductSortField> GetProductSortFieldItems = new List<ProductSortField>
                                                                                   {
                                                                                       ProductSortField.ID,
                                                                                       ProductSortField.Sku,
                                                                                       ProductSortField.CreatedTime,
                                                                                       ProductSortField.Category,
                                                                                       ProductSortField.Quantity,
                                                                                       ProductSortField.Cost,
                                                                                       ProductSortField.Weight,
                                                                                       ProductSortField.Name,
                                                                                       ProductSortField.EnglishName,
                                                                                       ProductSortField.ImageUrl,
                                                                                       ProductSortField.UpdatedTime,
                                                                                       ProductSortField.SalesCount,
                                                                                       ProductSortField.SixtyDaysSalesCount,
                                                                                       ProductSortField.ThirtyDaysSalesCount,
                                                                                       ProductSortField.SevenDaysSalesCount,
                                                                                       ProductSortField.IsOnSale,
                                                                                       ProductSortField.IsOnline,
                                                                                       ProductSortField.IsStockout,
                                                                                       ProductSortField.IsAddedWeight,
                                                                                       ProductSortField.IsBackup,
                                                                                       ProductSortField.VirtualSku,
                                                                                       ProductSortField.PurchaseNumber
                                                                                   };

        /// <summary>
        /// Offers DESC first, matching the default direction ReadPageConfig uses when no file
        /// exists.
        /// </summary>
        public static readonly List<OrderBy> GetOrderByItems = new List<OrderBy>
                                                                 {
                                                                     OrderBy.DESC,
                                                                     OrderBy.ASC
                                                                 };

        /// <summary>
        /// Pulls every matching product in one call, with no paging; the export below works on the
        /// whole result.
        /// </summary>
        public List<Product> GetAllProductExport(bool isSale)
        {
            return _client.GetAllProductExport(isSale);
        } 

        public List<ProductSortField> ProductSortFieldItems
        {
            get { return GetProductSortFieldItems; }
        }

        public List<OrderBy> OrderByItems
        {
            get { return GetOrderByItems; }
        }

        public void ExportExcel(TemplateInfo templateInfo, string fileName,bool isTrue)
        {
            // The target file is removed first, so the export always writes a fresh file.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            var datas = GetAllProductExport(isTrue);
            // For example, 70,000 products shows the message and then exports only the first
            // 65,500. The export is not cancelled.
            if (datas.Count > 65500)
            {
                UserInterfaceFactory.Message.ShowMessage("数据超出excel最大行数,只导出前部分数据。");
            }
            ExcelTemplates.Export(fileName, templateInfo, datas.Take(65500), GetNamespaces());
        }

        /// <summary>
        /// FileMode.Create truncates or creates the file, and the workbook type follows the file
        /// extension. When no columns are selected, an empty workbook is still written.
        /// </summary>
        public void ExportExcel(ExportSheet sheet, string saveFile, InvertoryPurchaseOrder[] datas)
        {
            using (FileStream file = new FileStream(saveFile, FileMode.Create))
            {
                IWorkbook workbook = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                // Passed by reference into the sheet export and not read again here.
                Dictionary<string, int> codeMap = new Dictionary<string, int>();
                if (sheet.SelectedColumns != null && sheet.SelectedColumns.Length > 0)
                {
                    // FuncAliProduct is called for the selected columns to build the cell getters
                    // for each purchase order row.
                    sheet.Export(workbook, datas, ref codeMap, this.FuncAliProduct, false);
                }
                workbook.Write(file);
                workbook.Close();
            }
        }

        /// <summary>
        /// Turns an export column into a getter by its numeric Id. Any Id outside the listed
        /// InventoryPurchaseNote values throws ArgumentOutOfRangeException, so a selected column
        /// without a case here fails the export.
        /// </summary>
        private ExcelColumn<InvertoryPurchaseOrder> FuncAliProduct(ExportColumn column)
        {
            // A null column is rejected before the switch reads its Id.
            if (column == null)
                throw new ArgumentNullException("column");
            switch (column.Id)
            {
                case (int)InventoryPurchaseNote.图片路径:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.ImageUrl);
                case (int)InventoryPurchaseNote.三十天日均:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.MonthAvgSale);
                case (int)InventoryPurchaseNote.产品名称:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.Name);
                case (int)InventoryPurchaseNote.仓位:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.Positions);
                case (int)InventoryPurchaseNote.实采数量:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.PracticalQuantity);
                case (int)InventoryPurchaseNote.预采购量:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.PredictQuantity);
                case (int)InventoryPurchaseNote.属性:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.Property);
                case (int)InventoryPurchaseNote.备注:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.Remark);
                case (int)InventoryPurchaseNote.序号:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.SeqId);
                case (int)InventoryPurchaseNote.均销量2个月:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.SixtyDaysAvgSale);
                case (int)InventoryPurchaseNote.商家自用编码:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.Sku);
                case (int)InventoryPurchaseNote.单位成本:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.UnitCost);
                case (int)InventoryPurchaseNote.产品URL:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.Url);
                case (int)InventoryPurchaseNote.七天日均:
                    return new ExcelColumn<InvertoryPurchaseOrder>(column, o => o.WeekAvgSale);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }

        /// <summary>
        /// Unlike the product export, this overload writes every item in datas with no row cap.
        /// </summary>
        public void ExportExcel<T>(TemplateInfo templateInfo, string fileName, IList<T> datas)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            ExcelTemplates.Export(fileName, templateInfo, datas, GetNamespaces());
        }

        /// <summary>
        /// A new list is built on each call and handed to ExcelTemplates.Export together with each
        /// template.
        /// </summary>
        private IList<string> GetNamespaces()
        {
            var list = new List<string>();
            list.Add("JSON.GTA.API.Contract");
            list.Add("JSON.GTA.BLL");
            list.Add("JSON.GTA.Security");
            list.Add("JSON.GTA");
            list.Add("JSON.Libraries.ExcelTemplate");
            list.Add("System.Text");
            return list;
        }

        /// <summary>
        /// Returns a new list of 22 column titles on each call, so callers may change it freely.
        /// </summary>
        public List<string> GenerateHead()
        {
            List<string> list = new List<string>()
                                   {
                                       "商家编码",
                                       "产品名称",
                                       "库存数量",
                                       "分类",
                                       "属性",
                                       "产品URL",
                                       "图片路径",
                                       "创建时间",
                                       "更新时间",
                                       "报关价值",
                                       "重量",
                                       "中文报关品名",
                                       "英文报关品名",
                                       "备注",
                                       "含有电池",
                                       "是否在售",
                                       "最低库存",
                                       "单位成本",
                                       "液体化妆品",
                                       "含有纯电池",
                                       "海关编码",
						               "仓位"
                                   };
            return list;
        }

        #endregion

        /// <summary>
        /// 入库
        /// </summary>
        /// <param name="inventory">入库实体</param>
        /// <returns></returns>
        public bool ImportInventory(InventoryEntity inventory, StorageConditions storageConditions)
        {
            // A null entity returns false without calling the client. Otherwise the entity is sent
            // as a one-element batch, and success means the client returned a count above zero.
            return inventory != null ? _client.MultiDeposit1(new[] { inventory }, storageConditions) > 0 : false;
        }
        /// <summary>
        /// 入库_动态组合多个sku
        /// </summary>
        /// <param name="virtualSku"></param>
        /// <param name="inventory"></param>
        /// <param name="isReplaceQuantity"></param>
        /// <returns></returns>
        public bool ImportInventorys(VirtualSku virtualSku, InventoryEntity[] inventory, bool isReplaceQuantity = false)
        {
            // Sends the virtual SKU and all its member entries in one call; isReplaceQuantity is
            // forwarded as given.
            return _client.SaveMixSkuInfo(virtualSku, inventory, isReplaceQuantity);
        }
        /// <summary>
        /// 查询库存记录
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">记录数</param>
        /// <param name="searchValue">查询条件</param>
        /// <param name="orderBy">排序方式</param>
        /// <param name="sku">货号</param>
        /// <param name="productId">商品ID</param>
        /// <param name="searchType">查询类型</param>
        /// <returns></returns>
        public ListResult<InventoryEntity> GetInventoryRecord(int pageIndex, int pageSize, string searchValue,
            OrderBy orderBy, string sku, long? productId, InventorySearchType searchType)
        {
            // All filters, including the optional product id and the search type, go straight to
            // the client.
            return _client.GetInventoryRecord2(pageIndex, pageSize, searchValue, orderBy, sku, productId, searchType);
        }
        /// <summary>
        /// 查询库存记录
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="productId"></param>
        /// <param name="recordFilter"></param>
        /// <returns></returns>
        public ListResult<InventoryEntity> GetInventoryRecord3(int pageIndex, int pageSize, long? productId, InventoryRecordFilter recordFilter)
        {
            return _client.GetInventoryRecord3(pageIndex, pageSize, productId, recordFilter);
        }

        /// <summary>
        /// 手工盘库
        /// </summary>
        /// <param name="inventory"></param>
        /// <returns></returns>
        public bool ManualInventory(InventoryEntity inventory)
        {
           // Passes the counted entity to the client and returns its result as is.
           return _client.ManualInventory(inventory);
        }
        /// <summary>
        /// 获取采购单数据
        /// </summary>
        /// <returns></returns>
        public string GetPurchaseOrder()
        {
            return _client.GetPurchaseOrder();
        }

        public ListResult<InventorySummary> GetInventorySummary(int pageIndex, int pageSize, OrderBy orderByType, long productId, SummaryType type, string sku)
        {
            // Forwards the page, product, SKU and summary type to the client.
            return _client.GetInventorySummary(pageIndex, pageSize, productId, sku, type);
        }
        #region 搜索栏配置
        /// <summary>
        /// 加载搜索栏配置
        /// </summary>
        /// <param name="filterType">搜索栏类型</param>
        /// <returns></returns>
        public List<FilterInfo> LoadFilterList(int filterType = 0)
        {
            // Also sets the folder used later by SaveData and DeleteFilterFile. It is created if
            // missing, so GetFilterDatas always finds it.
            _directoryPath = Path.Combine(AppUtility.ExecPath, "Filter", "Inventory");
            if (!Directory.Exists(_directoryPath)) Directory.CreateDirectory(_directoryPath);
            var FilterList = GetFilterDatas();
            // Filters of other types stay on disk but are left out of this result.
            FilterList = FilterList.Where(f => f.FilterType == filterType).ToList();
            #region 初始化插入默认搜索条件
            FilterInfo emptyfilter = FilterInfo.Empty;
            emptyfilter.FilterType = filterType;
            // The empty filter always sits at index 0, ahead of the stored ones.
            FilterList.Insert(0, emptyfilter);
            #endregion
            if (filterType == 0)
            {
                // Cleared and refilled item by item, so the bound collection keeps its identity
                // and no PropertyChanged for Filters is raised.
                this.Filters.ClearForThread();
                foreach (var item in FilterList)
                {
                    this.Filters.AddForThread(item);
                }
            }
            return FilterList;
        }

        /// <summary>
        /// Gives a new Guid to a filter that has none, writes it to "&lt;Guid&gt;.xml" and inserts
        /// or replaces it in Filters by Id, whatever its type. Serialization errors are not caught;
        /// otherwise the result is always true.
        /// </summary>
        public bool SaveData(FilterInfo data)
        {
            if (data.Id == Guid.Empty)
                data.Id = Guid.NewGuid();
            // The file name is the filter's identity, since GetFilterDatas takes Id back from the
            // name.
            string filepath = Path.Combine(_directoryPath, data.Id.ToString() + ".xml");
            SerializeHelper.Serialize(data, filepath, SerializeType.Xml);
            Filters.InsertOrReplaceForThread(data, (arg1, arg2) => arg1.Id == arg2.Id);
            // Only type-0 filters raise the change event, with the saved filter as sender and null
            // arguments.
            if (OnSelectFilterChange != null && data.FilterType == 0)
                OnSelectFilterChange(data, null);
            return true;
        }

        /// <summary>
        /// Returns an empty list when the folder is missing. Files whose names are not Guids are
        /// skipped.
        /// </summary>
        private List<FilterInfo> GetFilterDatas()
        {
            var result = new List<FilterInfo>();
            if (Directory.Exists(_directoryPath))
            {
                var files = Directory.GetFiles(_directoryPath, "*.xml", SearchOption.TopDirectoryOnly);
                foreach (var file in files)
                {
                    // A file that fails to deserialize is skipped silently, so one bad file does
                    // not stop the rest from loading.
                    try
                    {
                        Guid id;
                        if (Guid.TryParse(Path.GetFileNameWithoutExtension(file), out id))
                        {
                            var data = SerializeHelper.Deserialize<FilterInfo>(file, SerializeType.Xml);
                            // The Guid in the file name overrides any Id stored inside the XML.
                            data.Id = id;
                            result.Add(data);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the filter's file and removes it from Filters. Any exception returns false. When
        /// no matching filter is in the collection, the file deletion alone still returns true.
        /// </summary>
        public bool DeleteFilterFile(Guid id)
        {
            try
            {
                // File.Delete does not throw when the file itself is absent, so deleting an
                // unsaved id still succeeds.
                File.Delete(Path.Combine(_directoryPath, id.ToString() + ".xml"));
                FilterInfo remove = Filters.FirstOrDefault(f => f.Id == id);
                if (remove != null)
                {
                    // For type-0 filters the event fires before removal, with the first item of
                    // Filters as sender, normally the default empty filter at index 0.
                    if (OnSelectFilterChange != null && remove.FilterType == 0)
                        OnSelectFilterChange(Filters.First(), null);
                    Filters.RemoveForThread(remove);
                }
                return true;
            }
            catch { return false; }
        }
        #endregion
        #endregion

        #region Nested type: PageConfig

        /// <summary>
        /// Stored as text by SavePageConfig and read back by ReadPageConfig through ContractHelper.
        /// </summary>
        [Serializable]
        public class InventoryPageConfig
        {
            /// <summary>
            /// 每页显示计录数 
            /// </summary>
            public int PageSize { get; set; }

            /// <summary>
            /// 排序字段
            /// </summary>
            public string OrderByName { get; set; }

            /// <summary>
            /// 排序方式
            /// </summary>
            public string OrderByType { get; set; }
        }

        #endregion
    }
}
