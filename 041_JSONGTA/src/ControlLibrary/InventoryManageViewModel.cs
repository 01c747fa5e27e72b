/*
 * Backs an inventory product page for data binding: paging, sort, filter and search state sit in
 * change-notifying properties, and changing them reloads the current page through
 * InventoryBLL.GetProducts via ThreadProxy.Execute, with LoadDatasCallback filling Datas and
 * PageCount. Sort field, sort order and page size come from a saved page config in the constructor
 * and are written back whenever they change. Bulk actions (quantity edits, category moves,
 * deletions, purchase orders) call the inventory BLL or API client per product and report progress
 * through WaitMessage. Excel export lets the user pick template columns, reorders and flags them
 * on an ExportSheet, and writes the workbook to the path picked in a save dialog, which is kept in
 * _saveFile between steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using Microsoft.Win32;
using JSON.GTA.Utilities;
using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.Libraries.ExcelTemplate;
using System.Linq.Expressions;
using System.Xml.Serialization;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

namespace JSON.GTA.ControlLibrary
{
    public class InventoryManageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The optional hook is stored and called once from initData during the first load.
        /// Enum.Parse throws if the saved OrderByType, or a non-blank OrderByName, is not a member
        /// name, so a bad config stops construction.
        /// </summary>
        public InventoryManageViewModel(EventHandler initKeyHook = null)
        {
            InitKeyHook = initKeyHook;
            this._inventoryBLL = InventoryBLL.EnsureInstance();
            this._inventoryCategoryBLL = InventoryCategoryBLL.Current;
            this.PageConfig = this._inventoryBLL.ReadPageConfig();
            this._pageSize = PageConfig.PageSize;
            this._selectOrderBy = (OrderBy)Enum.Parse(typeof(OrderBy), PageConfig.OrderByType);
            if (!string.IsNullOrWhiteSpace(PageConfig.OrderByName))
            {
                this._selectProductSortField = (ProductSortField)Enum.Parse(typeof(ProductSortField), PageConfig.OrderByName);
            }
            this._inventoryBLL.OnSelectFilterChange += new System.EventHandler(_inventoryBLL_OnSelectFilterChange);
            // Assigned through the setter, not the field: while _isOneLoad is still true, a change
            // there calls init, which starts the first load.
            SelectFilter = FilterInfo.Empty;
        }

        private EventHandler InitKeyHook;

        public InventoryBLL _inventoryBLL { get; set; }

        public InventoryCategoryBLL _inventoryCategoryBLL { get; private set; }

        /// <summary>
        /// InventoryBLL raises this with the new filter as sender; a sender that is not a
        /// FilterInfo becomes null, which the SelectFilter setter stores without reloading.
        /// </summary>
        public void _inventoryBLL_OnSelectFilterChange(object sender, EventArgs e)
        {
            SelectFilter = sender as FilterInfo;
        }

        /// <summary>
        /// True until init runs; the SelectFilter setter reads it to do the one-time init load
        /// instead of a plain LoadDatas.
        /// </summary>
        private bool _isOneLoad = true;

        /// <summary>
        /// The flag is cleared first so later filter changes take the normal LoadDatas path;
        /// initData does the work and LoadDatasCallback clears IsWaiting.
        /// </summary>
        private void init()
        {
            _isOneLoad = false;

            IsWaiting = true;
            WaitMessage = "正在加载数据...";
            ThreadProxy.Execute<ListResult<Product>>(initData, LoadDatasCallback);
        }

        /// <summary>
        /// First-load work: fetches categories, calls the constructor's key hook with a null sender
        /// and null args if one was given, then loads the page the same way _loadDatas does on
        /// every later reload.
        /// </summary>
        private ListResult<Product> initData()
        {
            _inventoryCategoryBLL.GetCategories();

            if (InitKeyHook != null)
            {
                InitKeyHook(null, null);
            }

            return _loadDatas();
        }

        /// <summary>
        /// Combo selection as a string: "0" means no IsItem filter (null), "1" means IsItem true,
        /// "2" means IsItem false; any other string leaves IsItem unchanged.
        /// </summary>
        private string _selectedItemCombination = "0";

        public string SelectedItemCombination
        {
            get { return _selectedItemCombination; }
            set
            {
                if (_selectedItemCombination != value)
                {
                    _selectedItemCombination = value;
                    OnPropertyChanged("SelectedItemCombination");

                    if (SelectFilter != null)
                    {
                        if (_selectedItemCombination == "0")
                        {
                            SelectFilter.IsItem = null;
                        }
                        else if (_selectedItemCombination == "1")
                        {
                            SelectFilter.IsItem = true;
                        }
                        else if (_selectedItemCombination == "2")
                        {
                            SelectFilter.IsItem = false;
                        }
                    }
                    else
                    {
                        // The new FilterInfo goes through the SelectFilter setter, so its change
                        // notification and reload logic run before IsItem is set below.
                        var Selectfilter1 = new FilterInfo();
                        SelectFilter = Selectfilter1;
                        if (_selectedItemCombination == "0")
                        {
                            SelectFilter.IsItem = null;
                        }
                        else if (_selectedItemCombination == "1")
                        {
                            SelectFilter.IsItem = true;
                        }
                        else if (_selectedItemCombination == "2")
                        {
                            SelectFilter.IsItem = false;
                        }
                    }

                    // Needed because IsItem is changed on the existing FilterInfo in place, which
                    // does not pass through the SelectFilter setter.
                    LoadDatas();
                }
            }
        }


        /// <summary>
        /// Records the given quantity for each product through ManualInventory as a manual
        /// inventory entry with conversion ratio 1 and the product's own unit cost. A false return
        /// counts as a failure and the loop goes on; WaitMessage is updated after every product.
        /// For example, three products where the second fails end at 2 successes, 1 failure, total
        /// 3, and the returned summary carries the same counts.
        /// </summary>
        public string BatchEditQuantity(Product[] products, int quantity)
        {
            int batchCount = products.Length;
            int successCount = 0, errorCount = 0;
            for (int i = 0; i < batchCount; i++)
            {
                var inventotyEntity = new InventoryEntity();
                inventotyEntity.Quantity = quantity;
                inventotyEntity.RefOrderType = ImportType.ManInventory;
                inventotyEntity.Sku = products[i].Sku;
                inventotyEntity.ConversionRatio = 1;
                inventotyEntity.UnitCost = products[i].UnitCost;
                inventotyEntity.ProductInfo = products[i];
                if (_inventoryBLL.ManualInventory(inventotyEntity))
                {
                    successCount++;
                }
                else
                {
                    errorCount++;
                }
                WaitMessage = string.Format("正在修改库存,成功{0},失败{1},总数{2}", (object)successCount, (object)errorCount, (object)batchCount);
            }
            return string.Format("修改库存,成功{0},失败{1}", (object)successCount, (object)errorCount);
        }

        /// <summary>
        /// Moves all the given products by Id in one BLL call; any exception is shown in a message
        /// box instead of being thrown, and WaitMessage changes only on success.
        /// </summary>
        public void MoveToCategory(System.Collections.Generic.List<Product> products, int toCatogoryId)
        {
            try
            {
                _inventoryBLL.MoveToCategory(products.Select(p => p.Id).ToArray(), toCatogoryId);
                WaitMessage = "已移动到指定类目";
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Deletes one product at a time. Any product whose IsCombinationSku is not false is
        /// removed by SkuId via DeleteVirtualSku; the others are removed by Id via DeleteProducts.
        /// A false result counts as a failure, and the running counts go to WaitMessage after each
        /// item.
        /// </summary>
        public void DeleteSku(System.Collections.Generic.List<Product> products)
        {
            var success = 0;
            var fail = 0;
            for (int i = 0; i < products.Count; i++)
            {
                if (products[i].IsCombinationSku == false)
                {
                    if (_inventoryBLL.DeleteProducts(products[i].Id))
                    {
                        success++;
                    }
                    else
                    {
                        fail++;
                    }
                }
                else
                {
                    if (_inventoryBLL.DeleteVirtualSku(products[i].SkuId))
                    {
                        success++;
                    }
                    else
                    {
                        fail++;
                    }
                }
                WaitMessage = string.Format("成功删除{0}个，失败{1}个", success, fail);
            }
        }

        /// <summary>
        /// A single BLL call whose outcome is reported only through WaitMessage.
        /// </summary>
        public void DeleteAllSku()
        {
            if (_inventoryBLL.DeleteAllProducts())
            {
                WaitMessage = "成功删除所有产品";
            }
            else
            {
                WaitMessage = "操作失败";
            }
        }

        /// <summary>
        /// Creates one open purchase order per product, with the requested number as the predicted
        /// quantity and no practical quantity yet, copying the product's descriptive fields. Only
        /// ErrorMsgException is counted as a failure; any other exception leaves the method and
        /// skips the remaining products. The anonymous result's okIndex and noIndex names are read
        /// back through dynamic in InsertInvertoryPurchaseOrderCallback, so renaming either side
        /// breaks only at run time.
        /// </summary>
        public object InsertInvertoryPurchaseOrder(IList<Product> ids, int number)
        {
            int number2 = 0;
            int num = 0;
            int num2 = 0;
            foreach (Product product in ids)
            {
                // number2 is pre-incremented, so with five products the first message shows 1/5.
                WaitMessage = $"正在生成采购单 {++number2}/{ids.Count}.....";
                try
                {
                    ApiClient.GetInventoryClient().InsertInvertoryPurchaseOrder(new InvertoryPurchaseOrder
                    {
                        ImageUrl = product.ImageUrl,
                        Category = product.CategoryId,
                        Name = product.Name,
                        Positions = product.Positions,
                        PracticalQuantity = null,
                        PredictQuantity = number,
                        ProductId = product.Id,
                        Property = product.Property,
                        Sku = product.Sku,
                        Status = InvertoryPurchaseOrderStatus.Open,
                        UnitCost = product.UnitCost,
                        Url = product.Url,
                        Remark=product.Remark
                    });
                    num++;
                }
                catch (ErrorMsgException)
                {
                    num2++;
                }
            }
            return new
            {
                okIndex = num,
                noIndex = num2
            };
        }

        /// <summary>
        /// Expects e.Result to be the object returned by InsertInvertoryPurchaseOrder. A nonzero
        /// failure count adds a hint to check whether products are being purchased or counted.
        /// </summary>
        public void InsertInvertoryPurchaseOrderCallback(ThreadProxyCallbackResult e)
        {
            IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }
            dynamic result = e.Result;
            if ((int)result.noIndex > 0)
            {
                MessageBoxHelper.ShowMessage($"{result.okIndex}个成功，{result.noIndex}个失败,若失败请检查产品是否正在采购中或盘点中");
            }
            else
            {
                MessageBoxHelper.ShowMessage($"{result.okIndex}个成功");
            }
        }

        /// <summary>
        /// Replaced as a whole on each load rather than updated in place, so bindings pick up a new
        /// collection through the Datas notification.
        /// </summary>
        private ObservableCollection<Product> _datas;
        public ObservableCollection<Product> Datas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }


        private int _pageCount;
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    OnPropertyChanged("PageCount");
                }
            }
        }

        /// <summary>
        /// Starts at 1 and is passed unchanged to GetProducts. Setting it to 0 updates and notifies
        /// but does not load; any other new value reloads that page.
        /// </summary>
        private int _pageIndex = 1;
        public int PageIndex
        {
            get { return _pageIndex; }
            set
            {
                if (_pageIndex != value)
                {
                    _pageIndex = value;
                    OnPropertyChanged("PageIndex");
                    if (value != 0)
                    {
                        LoadDatas();
                    }
                }
            }
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// The constructor writes this field directly from the config, which skips the reload and
        /// save in the setter.
        /// </summary>
        public int _pageSize;
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                if (_pageSize != value)
                {
                    _pageSize = value;
                    OnPropertyChanged("PageSize");
                    // Reloads with the new size first and then saves it to the page config; the
                    // sort field and sort order setters follow the same order.
                    LoadDatas();

                    PageConfig.PageSize = value;
                    _inventoryBLL.SavePageConfig(PageConfig);
                }
            }
        }

        /// <summary>
        /// Loaded once in the constructor and changed in place by the PageSize,
        /// SelectProductSortField and SelectOrderBy setters before each SavePageConfig.
        /// </summary>
        private InventoryBLL.InventoryPageConfig PageConfig;

        /// <summary>
        /// This default stays when the saved OrderByName is blank.
        /// </summary>
        private ProductSortField _selectProductSortField = ProductSortField.UpdatedTimeUtc;

        public ProductSortField SelectProductSortField
        {
            get { return _selectProductSortField; }
            set
            {
                if (_selectProductSortField != value)
                {
                    _selectProductSortField = value;
                    OnPropertyChanged("SelectProductSortField");
                    LoadDatas();


                    PageConfig.OrderByName = value.ToString();
                    _inventoryBLL.SavePageConfig(PageConfig);
                }
            }
        }

        private OrderBy _selectOrderBy = OrderBy.Desc;
        public OrderBy SelectOrderBy
        {
            get { return _selectOrderBy; }
            set
            {
                if (_selectOrderBy != value)
                {
                    _selectOrderBy = value;
                    OnPropertyChanged("SelectOrderBy");
                    LoadDatas();

                    PageConfig.OrderByType = value.ToString();
                    _inventoryBLL.SavePageConfig(PageConfig);
                }
            }
        }

        private ProductFilterType _selectProductFilterType;

        /// <summary>
        /// Changing the search field only updates SearchToolTip and does not reload, so the new
        /// type takes effect on the next load. Only the Sku type gets the hint that comma-separated
        /// values give an exact search.
        /// </summary>
        public ProductFilterType SelectProductFilterType
        {
            get { return _selectProductFilterType; }
            set
            {
                if (_selectProductFilterType != value)
                {
                    _selectProductFilterType = value;
                    OnPropertyChanged("SelectProductFilterType");
                    if (this.SelectProductFilterType == ProductFilterType.Sku)
                    {
                        SearchToolTip = "请输入" + DisplayHelper.GetDisplayName(value) + "搜索(可逗号隔开精确搜索)";
                    }
                    else
                    {
                        SearchToolTip = "请输入" + DisplayHelper.GetDisplayName(value) + "搜索";
                    }
                }

            }
        }
        private FilterInfo _selectFilter;

        /// <summary>
        /// After the first load, a new non-null filter reloads the page; the very first change runs
        /// init instead. The combo selection is then synced from IsItem (true to "1", false to "2",
        /// null to "0"). When that changes SelectedItemCombination, its setter writes the same
        /// IsItem back and can start a second load.
        /// </summary>
        public FilterInfo SelectFilter
        {
            get { return _selectFilter; }
            set
            {
                if (_selectFilter != value)
                {
                    _selectFilter = value;
                    OnPropertyChanged("SelectFilter");

                    if (!_isOneLoad)
                    {
                        if (value!=null)
                        {
                            LoadDatas();
                        }
                        
                    }
                    else
                    {
                        init();
                    }

                    #region 下拉框测试
                    if (_selectFilter == null)
                    {
                        return;
                    }
                    if (_selectFilter.IsItem == true)
                    {
                        SelectedItemCombination = "1";
                    }
                    else if (_selectFilter.IsItem == false)
                    {
                        SelectedItemCombination = "2";
                    }
                    else if (_selectFilter.IsItem == null)
                    {
                        SelectedItemCombination = "0";
                    }
                    #endregion
                }
            }
        }

        private string _searchToolTip = "请输入商品编码搜索(可逗号隔开精确搜索)";

        public string SearchToolTip
        {
            get { return _searchToolTip; }
            set
            {
                if (_searchToolTip != value)
                {
                    _searchToolTip = value;
                    OnPropertyChanged("SearchToolTip");
                }
            }
        }


        public void UpdateFilters()
        {

        }

        /// <summary>
        /// 库存状态：是否正在盘点
        /// </summary>
        public void ShowInventoryStockMessage()
        {
            // IsWaiting is set here and cleared in ShowMessageCallback, which shows either the
            // error or whether counting is in progress.
            IsWaiting = true;
            ThreadProxy.Execute<bool>(ApiClient.GetInventoryClient().IsCountingInventory, ShowMessageCallback);
        }

        private void ShowMessageCallback(ThreadProxyCallbackResult e)
        {
            IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage((bool)e.Result ? "正在盘点中" : "盘点未开始");
        }

        /// <summary>
        /// Plain auto-property with no notification, so new search text is used only when something
        /// else calls LoadDatas.
        /// </summary>
        public string SearchValue { get; set; }

        /// <summary>
        /// Every reload goes through here: IsWaiting is raised, _loadDatas reads the current page,
        /// size, search, sort and filter properties, and LoadDatasCallback lowers IsWaiting.
        /// </summary>
        public void LoadDatas()
        {
            IsWaiting = true;
            WaitMessage = "正在加载数据……";
            ThreadProxy.Execute<ListResult<Product>>(_loadDatas, LoadDatasCallback);
        }

        private ListResult<Product> _loadDatas()
        {
            return _inventoryBLL.GetProducts(PageIndex, PageSize, SearchValue, SelectProductSortField, SelectOrderBy, SelectFilter, SelectProductFilterType);
        }

        /// <summary>
        /// IsWaiting is cleared even when result is null. On success Datas is replaced and
        /// PageCount is floored at 1, so a result with 0 pages still shows one page; a null
        /// ListResult keeps the old data.
        /// </summary>
        private void LoadDatasCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if (result != null)
            {
                if (!result.HasError)
                {
                    var dataResult = (ListResult<Product>)result.Result;
                    if (dataResult != null)
                    {
                        Datas = new ObservableCollection<Product>(dataResult.Items);
                        PageCount = dataResult.PageCount == 0 ? 1 : dataResult.PageCount;
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }

        }

        /// <summary>
        /// Backing delegate for PropertyChanged, excluded from runtime serialization; the add and
        /// remove accessors combine handlers into it explicitly.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this._propertyChanged, value); }
            remove { this._propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this._propertyChanged, value); }
        }

        /// <summary>
        /// Every setter in this class calls this only when its value actually changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region ExportExcel

        /// <summary>
        /// The last ExportSheet built by an Exports overload, replaced on every export.
        /// </summary>
        private ExportSheet _sheet;

        /// <summary>
        /// Set by the save dialog in each Export method and read later by the Exports chain that
        /// writes the workbook, so a dialog must succeed before each export.
        /// </summary>
        private string _saveFile;
        /// <summary>
        /// Column picker for the SKU export. Columns come from the "库存Sku.xls" template in the
        /// program's Inventory\ExcelTemplates folder, and the picker is given a .config file with
        /// the same name in that folder. Nothing is exported unless the dialog returns true; the
        /// flag is passed through to GetAllProductExport.
        /// </summary>
        public void ExportExcel(bool isTrue)
        {
            var template = new ExcelTemplateInfo(Path.Combine(AppUtility.ExecPath, "Inventory", "ExcelTemplates", "库存Sku.xls"), 0, null);
            var exportConfigFilePath = Path.ChangeExtension(template.TemplateFile, ".config");
            var selectExportColumnsWindow = new SelectExportColumns(BLL.ExcelTemplate.GetTemplateColumns(template).ExcelColumns, exportConfigFilePath);
            if (selectExportColumnsWindow.ShowDialog() == true)
            {
                ExcelColumn[] columns = selectExportColumnsWindow.SelectedColumns;
                Export(columns, isTrue);
            }
        }

        /// <summary>
        /// Same flow for a given product list using the "库存信息.xls" template; the list is copied to
        /// an array and exported without fetching anything from the BLL.
        /// </summary>
        public void ExportExcel(List<Product> datas)
        {
            var template = new ExcelTemplateInfo(Path.Combine(AppUtility.ExecPath, "Inventory", "ExcelTemplates", "库存信息.xls"), 0, null);
            var exportConfigFilePath = Path.ChangeExtension(template.TemplateFile, ".config");
            var selectExportColumnsWindow = new SelectExportColumns(BLL.ExcelTemplate.GetTemplateColumns(template).ExcelColumns, exportConfigFilePath);
            if (selectExportColumnsWindow.ShowDialog() == true)
            {
                ExcelColumn[] columns = selectExportColumnsWindow.SelectedColumns;
                Product[] data = datas.Cast<Product>().ToArray();
                Export(data, columns);
            }
        }

        /// <summary>
        /// Clears the wait state and reports the outcome; a null result only clears the state.
        /// </summary>
        private void ExportExcelCallBack(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("导出成功!");
                }
            }
        }

        /// <summary>
        /// Reloads the page before confirming so that imported rows appear.
        /// </summary>
        public void ImprotExcelCallBack(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    LoadDatas();
                    MessageBoxHelper.ShowMessage("导入完成!");
                }
            }
        }

        /// <summary>
        /// Asks for a target file (xlsx or xls, default name "库存信息"). Only if the dialog succeeds
        /// does ThreadProxy run Exports with the data and columns, and the inline callback reports
        /// the outcome.
        /// </summary>
        private void Export(Product[] data, ExcelColumn[] orders)
        {
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out _saveFile, "库存信息"))
            {
                IsWaiting = true;
                WaitMessage = "正在导出数据....";
                ThreadProxy.Execute<Product[], ExcelColumn[]>(Exports, data, orders, result =>
                {
                    IsWaiting = false;
                    WaitMessage = "";
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    MessageBoxHelper.ShowMessage("导出成功");
                });
            }
        }

        /// <summary>
        /// Builds the column list from every InventoryManageExcelExcelImport value and moves the
        /// picked columns to the front in pick order. For picked column i, the list entry with the
        /// same title is swapped into slot i: picks [Name, Sku] over [Sku, MoreSku, Name] give
        /// [Name, MoreSku, Sku] after i=0, then [Name, Sku, MoreSku] after i=1.
        /// </summary>
        private void Exports(Product[] data, ExcelColumn[] columns)
        {
            var list = new List<ExportColumn>(ExportColumn.CreateItems(typeof(InventoryManageExcelExcelImport).GetEnumValues().Cast<InventoryManageExcelExcelImport>().ToArray()));
            for (int i = 0; i < columns.Count(); i++)
            {
                for (int j = 0; j < list.Count(); j++)
                {
                    if (columns[i].Title == list[j].Title)
                    {
                        ExportColumn temp;
                        temp = list[j];
                        list[j] = list[i];
                        list[i] = temp;
                    }
                }
            }
            _sheet = new ExportSheet(0, list.ToArray());
            // All of the sheet's columns are cleared first, then only those whose title matches a
            // picked column are flagged, so only those are exported.
            foreach (ExportColumn item in _sheet.Columns)
            {
                item.IsSelected = false;
            }
            foreach (var item in columns)
            {
                foreach (ExportColumn column in _sheet.Columns)
                {
                    if (item.Title == column.Title)
                    {
                        column.IsSelected = true;
                    }
                }
            }
            Exports(_sheet, _saveFile, data);
        }

        /// <summary>
        /// Same dialog and callback as the array overload, with default name "库存Sku"; products are
        /// fetched inside Exports(bool, ...), which ThreadProxy runs.
        /// </summary>
        private void Export(ExcelColumn[] columns, bool isTrue)
        {
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out _saveFile, "库存Sku"))
            {
                IsWaiting = true;
                WaitMessage = "正在导出数据....";
                ThreadProxy.Execute<bool, ExcelColumn[]>(Exports, isTrue, columns, result =>
                {
                    IsWaiting = false;
                    WaitMessage = "";
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    MessageBoxHelper.ShowMessage("导出成功");
                });
            }
        }

        /// <summary>
        /// Gets the full export list from the BLL using the flag, then goes through the list
        /// overload so the row cap applies.
        /// </summary>
        private void Exports(bool isTrue, ExcelColumn[] columns)
        {
            var data = _inventoryBLL.GetAllProductExport(isTrue);
            Exports(data, columns);
        }

        /// <summary>
        /// Above 65500 rows a notice is shown and only the first 65500 are written, which stays
        /// under the 65536-row limit of the .xls format. Column ordering follows the array
        /// overload, but here flags are only set to true.
        /// </summary>
        public void Exports(List<JSON.GTA.API.Contract.Product> lis, ExcelColumn[] columns)
        {
            if (lis.Count > 65500)
            {
                UserInterfaceFactory.Message.ShowMessage("数据超出excel最大行数,只导出前部分数据。");
            }
            #region 格式导出列表
            var list = new List<ExportColumn>(ExportColumn.CreateItems(typeof(InventoryManageExcelExcelImport).GetEnumValues().Cast<InventoryManageExcelExcelImport>().ToArray()));
            for (int i = 0; i < columns.Count(); i++)
            {
                for (int j = 0; j < list.Count(); j++)
                {
                    if (columns[i].Title == list[j].Title)
                    {
                        ExportColumn temp;
                        temp = list[j];
                        list[j] = list[i];
                        list[i] = temp;
                    }
                }
            }
            _sheet = new ExportSheet(0, list.ToArray());
            foreach (var item in columns)
            {
                foreach (ExportColumn column in _sheet.Columns)
                {
                    if (item.Title == column.Title)
                    {
                        column.IsSelected = true;
                    }
                }
            }
            #endregion

            Exports(_sheet, _saveFile, lis.Take(65500).ToArray());
        }

        /// <summary>
        /// Exports whatever the current filters match by asking GetProducts for page 1 with a size
        /// of PageSize times PageCount, e.g. 50 × 4 = 200 rows, so every known page comes back in
        /// one request. The file written is _saveFile, which Export(ExcelColumn[]) sets before this
        /// runs.
        /// </summary>
        public bool _loadDatas(string pathName, ExcelColumn[] columns)
        {
            ListResult<Product> result = _inventoryBLL.GetProducts(1, PageSize * PageCount, SearchValue, SelectProductSortField, SelectOrderBy, SelectFilter, SelectProductFilterType);
            Exports(result.Items.ToList(), columns);
            return true;
        }

        /// <summary>
        /// Exports the current filtered list with default name "库存Sku"; ThreadProxy runs _loadDatas
        /// with the chosen path and columns, and its true result reaches the inline callback.
        /// </summary>
        public void Export(ExcelColumn[] columns)
        {
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx|Excel 2003 文件(*.xls)|*.xls", out _saveFile, "库存Sku"))
            {
                IsWaiting = true;
                WaitMessage = "正在导出数据....";
                JSON.GTA.Utilities.ThreadProxy.Execute<string, ExcelColumn[], bool>(_loadDatas, _saveFile, columns, result =>
                {
                    IsWaiting = false;
                    WaitMessage = "";
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    MessageBoxHelper.ShowMessage("导出成功");
                });
            }
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file. The workbook format follows the file
        /// extension, and rows are written only when the sheet has selected columns; otherwise an
        /// empty workbook is still saved. GetExcelColumnForProduct supplies each column's value
        /// getter.
        /// </summary>
        private void Exports(ExportSheet sheet, string saveFile, Product[] data)
        {
            using (var stream = new FileStream(saveFile, FileMode.Create))
            {
                var book = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                var keys = new Dictionary<string, int>();

                if (sheet.SelectedColumns != null && sheet.SelectedColumns.Length > 0)
                {
                    sheet.Export(book, data, ref keys, GetExcelColumnForProduct);
                }
                book.Write(stream);
                book.Close();
            }
        }

        /// <summary>
        /// Maps a column Id, cast to InventoryManageExcelExcelImport, to the Product value it
        /// shows. Plural-named members such as Quantitys or UnitCosts read the same property as
        /// their singular, and Images reads ImageUrl. An Id with no case throws
        /// ArgumentOutOfRangeException, which fails the whole export.
        /// </summary>
        private ExcelColumn<Product> GetExcelColumnForProduct(ExportColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            switch ((InventoryManageExcelExcelImport)column.Id)
            {
                case InventoryManageExcelExcelImport.Sku:
                    return new ExcelColumn<Product>(column, o => o.Sku);
                case InventoryManageExcelExcelImport.MoreSku:
                    // All SKU names go into one cell, one per line; a null MoreSku gives an empty
                    // cell.
                    return new ExcelColumn<Product>(column, o => o.MoreSku == null ? "" : string.Join(Environment.NewLine, o.MoreSku?.Select(s => s.SkuName)));
                case InventoryManageExcelExcelImport.Name:
                    return new ExcelColumn<Product>(column, o => o.Name);
                case InventoryManageExcelExcelImport.Quantity:
                    return new ExcelColumn<Product>(column, o => o.Quantity);
                case InventoryManageExcelExcelImport.Quantitys:
                    return new ExcelColumn<Product>(column, o => o.Quantity);
                case InventoryManageExcelExcelImport.CategoryId:
                    // A missing CategoryId is looked up as 0; otherwise the value is converted
                    // through its string form before the lookup.
                    return new ExcelColumn<Product>(column, o => InventoryCategoryBLL.GetCategory(!o.CategoryId.HasValue ? 0 : int.Parse(o.CategoryId.ToString())));
                case InventoryManageExcelExcelImport.Url:
                    return new ExcelColumn<Product>(column, o => o.Url);
                case InventoryManageExcelExcelImport.ImageUrl:
                    return new ExcelColumn<Product>(column, o => o.ImageUrl);
                case InventoryManageExcelExcelImport.CreatedTimeUtc:
                    return new ExcelColumn<Product>(column, o => o.CreateTime);
                case InventoryManageExcelExcelImport.UpdatedTimeUtc:
                    return new ExcelColumn<Product>(column, o => o.UpdateTime);
                case InventoryManageExcelExcelImport.DeclaredValue:
                    return new ExcelColumn<Product>(column, o => o.DeclaredValue);
                case InventoryManageExcelExcelImport.DeclaredValues:
                    return new ExcelColumn<Product>(column, o => o.DeclaredValue);
                case InventoryManageExcelExcelImport.Weight:
                    return new ExcelColumn<Product>(column, o => o.Weight);
                case InventoryManageExcelExcelImport.Weights:
                    return new ExcelColumn<Product>(column, o => o.Weight);
                case InventoryManageExcelExcelImport.CHDeclareName:
                    return new ExcelColumn<Product>(column, o => o.CHDeclareName);
                case InventoryManageExcelExcelImport.ENDeclareName:
                    return new ExcelColumn<Product>(column, o => o.ENDeclareName);
                case InventoryManageExcelExcelImport.Remark:
                    return new ExcelColumn<Product>(column, o => o.Remark);
                case InventoryManageExcelExcelImport.Battery:
                    return new ExcelColumn<Product>(column, o => BoolString(o.Battery));
                case InventoryManageExcelExcelImport.MinStockQuantity:
                    return new ExcelColumn<Product>(column, o => o.MinQuantity);
                case InventoryManageExcelExcelImport.MinStockQuantitys:
                    return new ExcelColumn<Product>(column, o => o.MinQuantity);
                case InventoryManageExcelExcelImport.UnitCost:
                    return new ExcelColumn<Product>(column, o => o.UnitCost);
                case InventoryManageExcelExcelImport.UnitCosts:
                    return new ExcelColumn<Product>(column, o => o.UnitCost);
                case InventoryManageExcelExcelImport.IsLiquid:
                    return new ExcelColumn<Product>(column, o => BoolString(o.IsLiquid));
                case InventoryManageExcelExcelImport.IsPureBattery:
                    return new ExcelColumn<Product>(column, o => BoolString(o.IsPureBattery));
                case InventoryManageExcelExcelImport.Positions:
                    return new ExcelColumn<Product>(column, o => o.Positions);
                case InventoryManageExcelExcelImport.CustomsCode:
                    return new ExcelColumn<Product>(column, o => o.CustomsCode);
                case InventoryManageExcelExcelImport.Property:
                    return new ExcelColumn<Product>(column, o => o.Property);
                case InventoryManageExcelExcelImport.OnSale:
                    return new ExcelColumn<Product>(column, o => BoolString(o.OnSale));
                case InventoryManageExcelExcelImport.OnSales:
                    return new ExcelColumn<Product>(column, o => BoolString(o.OnSale));

                case InventoryManageExcelExcelImport.Images:
                    return new ExcelColumn<Product>(column, o => o.ImageUrl);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }
        /// <summary>
        /// Only true gives "是"; both false and null give "否".
        /// </summary>
        private string BoolString(bool? boolstring)
        {
            if (boolstring == true)
                return "是";
            return "否";
        }
        #endregion
    }
}
