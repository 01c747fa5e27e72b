/*
 * Drives the inventory product page by reacting to toolbar, menu, hyperlink, list and hotkey
 * events. Most handlers check the product selection in the list view and then either open a dialog
 * window or hand work to the view model. Long operations set the view model's IsWaiting and
 * WaitMessage, run through ThreadProxy.Execute, and end in a callback that clears the waiting
 * state, shows an error or result message and often reloads the list. The list's column layout is
 * read from and saved to a stored configuration under one key, with a fixed default set when
 * nothing usable is stored. Excel import reads one sheet into several arrays aligned by row index,
 * then sends each row, or each group of combination rows, to InventoryBLL. Stock counting runs as
 * a chain: check for a count in progress, switch counting on, then open the counting window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using Hyperlink = System.Windows.Documents.Hyperlink;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Interaction logic for InventoryManage.xaml
    /// </summary>
    public partial class InventoryManage : Page
    {
        /// <summary>
        /// View model that holds the product list, search value, filters and waiting state; most
        /// handlers here read or write it, and its LoadDatas is the usual way the list is refreshed
        /// after a change.
        /// </summary>
        private readonly InventoryManageViewModel _viewModel;
        /// <summary>
        /// Key under which GridViewColumnConfig stores the list column layout; GetDisplayColumns
        /// reads it and ListViewSetting_Click saves it, so both must use this same key.
        /// </summary>
        const string GridViewConfigKey = "InventoryManage.ListView";
        /// <summary>
        /// True when the last GetDisplayColumns call found a saved layout with at least one
        /// resolvable column; UpdateVeiwColumns checks it to decide whether a rebuild is needed.
        /// </summary>
        bool _isCustomDislpayColumn = false;

        /// <summary>
        /// Hotkey handler where the node's Sender decides the action. A Category moves the selected
        /// products there through MoveTo, with the same selection check and confirmation as the
        /// menu path; a FilterInfo becomes the view model's selected filter. Any other sender is
        /// ignored.
        /// </summary>
        private void OnlyKeyHook_KeyHookInventoryEvent(GTAKeyHookNode sender, KeyEventArgs e)
        {
            var category = sender.Sender as Category;
            if (category != null)
            {
                MoveTo(category);
            }
            else if (sender.Sender is FilterInfo)
            {
                _viewModel.SelectFilter = sender.Sender as FilterInfo;
            }
        }

        /// <summary>
        /// 加载分类后新增快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _viewModel_InitCategories(object sender, EventArgs e)
        {
            // Off the UI thread the method re-enters itself through Dispatcher.Invoke, which waits
            // until the UI thread has run it, so the key registration below always happens on the
            // UI thread.
            if (Application.Current.IsUIThread())
            {
                //添加快捷键
                toolList.AddKeyList();
                //快捷筛选
                foreach (var item in this._viewModel._inventoryBLL.Filters)
                {
                    if (!item.IsEmpty)
                    {
                        // Only non-empty filters get a hotkey; each is registered under the
                        // Inventory tab, with a label made of the fixed prefix plus the filter's
                        // FileName, and keyed by its Id as text.
                        KeyHookBLL.Current.Addkey(GTAWindowTab.Inventory, item, "自定义快捷搜索->" + item.FileName, item.Id.ToString());
                    }
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new EventHandler(_viewModel_InitCategories), sender, e);
            }
        }

        /// <summary>
        /// 打开进销存明细
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InventoryRecord_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageInvertoryRecord);
            // The record window is modal and owned by the window that hosts this page, so the page
            // cannot be used until it closes.
            var window = new InventoryRecord() { Owner = Window.GetWindow(this) };
            window.ShowDialog();
        }

        /// <summary>
        /// 订单锁单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LockPackage_Clcik(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageLockPackage);
            // Opens the package list modally over the page's window; the product list is not
            // reloaded afterwards.
            var window = new PackageList() { Owner = Window.GetWindow(this) };
            window.ShowDialog();
        }

        /// <summary>
        /// 进销存记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InventorySalesReport_Clcik(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageInvertorySalesReport);
            // Opens the sales report modally; like the other report windows it leaves the product
            // list untouched.
            var window = new InventorySalesReport() { Owner = Window.GetWindow(this) };
            window.ShowDialog();
        }

        /// <summary>
        /// 添加产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_Add);

            // Unlike most dialogs here, the add window is shown modeless and without an owner, so
            // the page stays usable and the list is only reloaded by a later refresh or search.
            var window = new AddInventory();
            window.Show();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_Refresh);
            // Reloads with whatever search value and filter the view model already holds; the
            // search box text is not read again here.
            _viewModel.LoadDatas();
        }

        /// <summary>
        /// 转移类目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoveTo_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_MoveTo);
            // The target category comes from the clicked item's CommandParameter; a parameter that
            // is not a Category yields null.
            Category temp = ((ICommandSource)sender).CommandParameter as Category;
            MoveTo(temp);
        }

        /// <summary>
        /// Shared by the menu and the hotkey path. The steps run in order: a selection must exist,
        /// no selected product may be a combination SKU, the user must confirm, and then
        /// MoveToCategory runs through ThreadProxy with the selected list and the category Id,
        /// ending in DatasCallback, which reloads the list.
        /// </summary>
        private void MoveTo(Category temp)
        {
            if (IsCheck())
            {
                // A single combination SKU anywhere in the selection blocks the whole move, and
                // the message below is shown instead.
                if (GetSelectedItems().Where(o => o.IsCombinationSku == true).Count() == 0)
                {
                    if (MessageBoxHelper.ConfirmYesNo(string.Format("确定要将选中商品编码的分类移动到{0}分类吗?", temp.Name)))
                    {
                        if (temp != null)
                        {
                            // IsWaiting is set before the call and cleared only in DatasCallback,
                            // so the waiting state spans the whole ThreadProxy call.
                            this._viewModel.IsWaiting = true;
                            this._viewModel.WaitMessage = "转换类目……";
                            ThreadProxy.Execute<List<Product>, int>(this._viewModel.MoveToCategory, this.GetSelectedItems(), temp.Id, this.DatasCallback);
                        }
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("该操作不能选择组合Sku");
                }

            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_DeleteSku);

            if (IsCheck())
            {
                // Only products with a nonzero Id are passed on; the confirm text tells the user
                // that multi-item entries were left out, and the count shown in it comes from this
                // filtered set.
                var temp = GetSelectedItems().Where(o => o.Id != 0);
                // If the filtered set fails the IsEmptyAndGreaterThanZero check, the user is asked
                // to pick single items and nothing is deleted.
                if (!temp.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage("请选择单品删除");
                    return;
                }
                if (MessageBoxHelper.ConfirmYesNo("多品不允许删除,已过滤多品", string.Format("确定要将选中的{0}个商品编码删除吗?(<b>将删除与此产品相关的所有数据</b>)", temp.Count())))
                {
                    // Deleting needs both the confirmation and a passed secondary password check;
                    // failing either leaves the data untouched.
                    if (VerifySecondaryPassword.Verify(this, false))
                    {
                        this._viewModel.IsWaiting = true;
                        this._viewModel.WaitMessage = "删除……";
                        // temp is a deferred LINQ query, so ToList fixes the filtered products at
                        // this point before they are handed to DeleteSku.
                        ThreadProxy.Execute<List<Product>>(this._viewModel.DeleteSku, temp.ToList(), this.DatasCallback);
                    }
                }
            }
        }

        /// <summary>
        /// 删除所有产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_DeleteAll);
            // VerificationCode.Show returns a nullable bool; only an explicit true goes on, so a
            // cancelled or closed dialog counts as no.
            var result = VerificationCode.Show("确定要清除所有库存数据吗?(注：包括出入库记录、销售记录、包裹等数据，且将不可恢复)");
            if (result == true)
            {
                // The secondary password is still required after the code check; both must pass
                // before DeleteAllSku runs.
                if (VerifySecondaryPassword.Verify(this, false))
                {
                    this._viewModel.IsWaiting = true;
                    this._viewModel.WaitMessage = "正在清除所有的库存数据，包括记录……";
                    ThreadProxy.Execute(this._viewModel.DeleteAllSku, this.DatasCallback);
                }
            }
        }

        /// <summary>
        /// Shared completion for move, delete and delete-all. It always clears IsWaiting first; on
        /// error it shows the exception message and stops without reloading. On success it shows
        /// whatever WaitMessage holds at that moment, clears it and reloads the list.
        /// </summary>
        private void DatasCallback(ThreadProxyCallbackResult obj)
        {
            this._viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage(this._viewModel.WaitMessage);
            this._viewModel.WaitMessage = string.Empty;
            this._viewModel.LoadDatas();
        }

        /// <summary>
        /// 获取产品列表选中项
        /// </summary>
        /// <returns></returns>
        public List<Product> GetSelectedItems()
        {
            // Builds a new list on each call, so a caller that calls it twice gets two separate
            // snapshots of the selection.
            return this.listView.GetSelectedItems<Product>().ToList();
        }

        /// <summary>
        /// 验证产品列表是否有选中项
        /// </summary>
        /// <returns></returns>
        private bool IsCheck()
        {
            // Gate for the selection-based actions: with zero selected products it shows a prompt
            // and returns false, and the caller then skips its work.
            if (this.GetSelectedItems().Count == 0)
            {
                MessageBoxHelper.ShowMessage("请选择商品编码");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更新列表视图列设置
        /// </summary>
        /// <param name="isRefresh"></param>
        private void UpdateVeiwColumns(bool isRefresh)
        {
            // Rebuilds when forced or when no saved layout is in effect. The flag is the one left
            // by the previous GetDisplayColumns call, so a page that already shows a saved layout
            // is left alone unless isRefresh is true.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                gridView.Columns.Clear();
                // The selection column always goes first and is not part of the configurable set.
                gridView.Columns.Add(SelectColumn);
                foreach (var item in GetDisplayColumns())
                {
                    gridView.Columns.Add(item);
                }
            }
        }

        /// <summary>
        /// 更新列表页字段设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewSetting_Click(object sender, RoutedEventArgs e)
        {
            // The editor is filled with the columns currently in effect, saved or default, wrapped
            // in an ObservableCollection for the dialog.
            var win = new GridViewConfig(new System.Collections.ObjectModel.ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns())));
            win.Owner = Window.GetWindow(this);
            if (win.ShowDialog() == true)
            {
                // The layout is saved before the rebuild so that GetDisplayColumns, called from
                // UpdateVeiwColumns, reads the new layout; passing true forces the rebuild even
                // when a saved layout was already in use.
                GridViewColumnConfig.Save(GridViewConfigKey, win.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }

        /// <summary>
        /// 获取当前列表页显示字段
        /// </summary>
        /// <returns></returns>
        private List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            List<MultiFonctionGridViewColumn> result = new List<MultiFonctionGridViewColumn>();
            // Saved entries are matched to columns by element name through FindName; a name that
            // no longer matches a column on this page is skipped, so an outdated entry drops out
            // instead of failing.
            var config = GridViewColumnConfig.Read(GridViewConfigKey);
            if (config != null && config.Length > 0)
            {
                foreach (var item in config)
                {
                    var col = this.FindName(item.Name) as MultiFonctionGridViewColumn;
                    if (col != null)
                    {
                        // Width always comes from the saved entry; the filter range is copied only
                        // when the entry marks itself as a range filter, otherwise the column
                        // keeps its current range.
                        col.Width = item.Width;
                        if (item.IsFilterRange)
                        {
                            col.FilterRange = item.FilterRange;
                        }
                        result.Add(col);
                    }
                }
                // The flag is set as soon as any saved entry exists, before it is known whether
                // any name resolved; the check below resets it when none did.
                _isCustomDislpayColumn = true;
            }
            // Fallback when nothing is stored or no saved name resolved: 18 fixed columns in this
            // order, and the flag goes back to false so a later non-forced update rebuilds again.
            if (result.Count == 0)
            {
                _isCustomDislpayColumn = false;
                result.Add(IdColumn);
                result.Add(SkuColumn);
                result.Add(MoreSkuColumn);
                result.Add(InventoryColumn);
                result.Add(OnSaleColumn);
                result.Add(IsCombinationSku);
                result.Add(CatetoryColumn);
                result.Add(CostColumn);
                result.Add(CHDeclareNameColumn);
                result.Add(ENDeclareNameColumn);
                result.Add(BatteryColumn);
                result.Add(DecalreWeightColumn);
                result.Add(DeclaredValueColumn);
                result.Add(UpdateTimeColumn);
                result.Add(MinStockQuantityColumn);
                result.Add(OpertionColumn);
                result.Add(PredictQuantityColumn);
                result.Add(TotalCostColumn);
            }
            return result;
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The header checkbox drives the list: checked selects all rows, while unchecked or
            // indeterminate clears the selection.
            if ((sender as CheckBox).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            OnSearch();
        }

        private void OnSearch()
        {
            // IsInitialized is false while the page is still being built, and in that case no
            // search is run.
            if (this.IsInitialized)
            {
                // Whitespace-only text counts as no search, so a box holding only spaces shows the
                // full list.
                if (!string.IsNullOrWhiteSpace(this.txtSearch.Text))
                {
                    this._viewModel.SearchValue = this.txtSearch.Text;
                }
                else
                {
                    this._viewModel.SearchValue = string.Empty;
                }
                this._viewModel.LoadDatas();
            }
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter starts a search; other keys just edit the text.
            if (e.Key == Key.Return)
            {
                OnSearch();
            }
        }

        /// <summary>
        /// 批量筛选导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Import_Click(object sender, RoutedEventArgs e)
        {
            // Opens the shop product import modeless, whereas LocalImport_Click opens the same
            // window modally.
            var win = new ImportTheShopProduct();
            win.Show();
        }

        /// <summary>
        /// 批量自动创建产品分类分类的异步回调函数
        /// </summary>
        /// <param name="obj"></param>
        private void AddCategoryCallback(ThreadProxyCallbackResult obj)
        {
            // Same completion pattern as DatasCallback but without reloading the list: clear
            // waiting, show the error or the current WaitMessage, then clear the message.
            this._viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage(this._viewModel.WaitMessage);
            this._viewModel.WaitMessage = string.Empty;
        }

        private void OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            // The link target is kept in the Hyperlink's Tag; a null Tag gives no URL.
            Hyperlink target = (Hyperlink)sender;
            string url = target.Tag != null ? target.Tag.ToString() : null;

            if (!string.IsNullOrWhiteSpace(url) && new System.Text.RegularExpressions.Regex("^https?:").IsMatch(url))
            {
                WebUtility.OpenUrl(new Uri(url));
            }
            else
            {
                MessageBoxHelper.ShowMessage("产品链接无效，无法打开！");
            }

        }



        /// <summary>
        /// 双击查看产品信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Works on the list's primary SelectedItem, not on the whole selection.
            var item = this.listView.SelectedItem as Product;
            if (item != null)
            {
                // Single products open the detail window modally and reload the list only when the
                // window reports an edit; combination SKUs open the linkage window instead, with
                // no reload.
                if (item.IsCombinationSku == false)
                {
                    var win = new InventoryDetail(item.Sku) { Owner = Window.GetWindow(this) };
                    win.ShowDialog();
                    if (win.IsEditProduct)
                    {
                        _viewModel.LoadDatas();
                    }
                }
                else
                {
                    var win = new InventoryLinkage(item, null);
                    win.ShowDialog();
                }
            }
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Acts only when the box becomes blank, resetting the search and reloading everything;
            // typing new text waits for Enter or the search button.
            if (string.IsNullOrWhiteSpace(this.txtSearch.Text))
            {
                //加载全部
                this._viewModel.SearchValue = string.Empty;
                this._viewModel.LoadDatas();
            }
        }

        #region excel导入导出数据

        /// <summary>
        /// Builds the column list offered to the Excel mapping dialog. With combination true the
        /// single SKU column is replaced by four combination columns, the last of which maps to Sku
        /// as the child code; all other columns are shared and follow in the same order.
        /// ExcelImport_Click reads its cover flags from fixed positions of the mapping it gets
        /// back, so changing this order has to be matched there.
        /// </summary>
        private List<ExcelMappingColumn> GetExcelMappingColumn(bool combination = false)
        {
            List<ExcelMappingColumn> mapping = new List<ExcelMappingColumn>();
            if (combination)
            {
                mapping.Add(new ExcelMappingColumn("组合商品编码", "CombinationSku", null, true, false, false, true));
                mapping.Add(new ExcelMappingColumn("组合备注", "CombinationRemark", null, false, false, false, true));
                mapping.Add(new ExcelMappingColumn("是否有组合关系", "IsCombination", null, true, false, false, true));
                mapping.Add(new ExcelMappingColumn("子商品编码", "Sku", null, true, false, false, true));

            }
            else
            {
                mapping.Add(new ExcelMappingColumn("商品编码", "Sku", null, true, false, false, true));
            }
            mapping.Add(new ExcelMappingColumn("更多商品编码", "MoreSku", null, false, false, false, true));
            // The batch number column carries its own note: one batch per import and no repeats,
            // which ExcelImport and ExcelImports check before writing anything.
            mapping.Add(new ExcelMappingColumn("批次编号", "ImportNo", "出入库数据批次编号,不可重复,不可同时导入多个批次的数据", false, false, false, true));
            mapping.Add(new ExcelMappingColumn("库存数量", "Quantity", null, false, true, false, true));
            mapping.Add(new ExcelMappingColumn("数量倍数", "ConversionRatio", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("最低库存", "MinStockQuantity", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("单位成本", "UnitCost", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("产品简要", "Name", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("分类", "CategoryName", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("图片路径", "ImageUrl", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("属性", "Property", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("报关价值", "DeclaredValue", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("重量", "Weight", null, false, false, false, true));

            mapping.Add(new ExcelMappingColumn("中文报关品名", "CHDeclareName", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("英文报关品名", "ENDeclareName", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("产品URL", "Url", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("仓位", "Positions", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("备注", "Remark", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("含有电池", "BatteryStr", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("含有纯电池", "PureBatteryStr", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("化妆品(非液体)", "IsLiquidStr", null, false, false, false, true));
            mapping.Add(new ExcelMappingColumn("海关编码", "CustomsCode", null, false, false, false, true));
            return mapping;
        }

        /// <summary>
        /// Runs through ThreadProxy after ExcelImport_Click. The arrays describe the same sheet, so
        /// row i of listProduct, listInvetory and listObjectColumn must be the same Excel row; the
        /// batch number is checked first, then the rows are imported one by one with a progress
        /// message.
        /// </summary>
        private void ExcelImport(Product[] listProduct, InventoryEntity[] listInvetory, ObjectColum[] listObjectColumn, StorageConditions storageConditions)
        {
            string importNo = string.Empty;
            // Blank batch numbers are ignored. If the non-blank ones hold at most one distinct
            // value, that value, or null when there is none, becomes the batch of every row; for
            // example A, blank, A gives A, while A and B stop the import with a message before any
            // row is written.
            var importNoArray = listObjectColumn.Select(p => p.ImportNo);
            if (importNoArray != null && importNoArray.Count() > 0)
            {
                var importNos = importNoArray.Where(s => !string.IsNullOrWhiteSpace(s));
                var countImport = importNos.Distinct().Count();
                if (countImport == 0 || countImport == 1)
                {
                    importNo = importNos.FirstOrDefault();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("不可同时导入多个批次编号的数据，且批次编号不可有空值");
                    return;
                }
            }
            // The chosen batch number is checked through the inventory API before any row is
            // written, so a repeated batch is refused as a whole.
            if (ApiClient.GetInventoryClient().ExistImportNo(importNo))
            {
                MessageBoxHelper.ShowMessage($"当前导入的批次编号{importNo}已存在，不可重复导入！");
                return;
            }


            var length = listProduct.Length;
            for (int i = 0; i < length; i++)
            {
                // Progress text for the waiting indicator; with 10 rows the third pass shows 3/10
                // after the fixed prefix.
                this._viewModel.WaitMessage = string.Format("正在导入{0}/{1}", (i + 1), length);

                // A ratio of 0 becomes 1 so each row has a usable multiplier; any other value is
                // kept.
                listInvetory[i].ConversionRatio = listInvetory[i].ConversionRatio == 0 ? 1 : listInvetory[i].ConversionRatio;
                // The category is matched by exact name against the loaded categories; no match
                // leaves CategoryId null instead of failing the row.
                listProduct[i].CategoryId = InventoryCategoryBLL.Current.Categories.Where(m => m.Name == listObjectColumn[i].CategoryName).FirstOrDefault()?.Id;
                // The three flags go through importBoolConverter, so only 是 and 否 set a value and
                // any other text leaves the flag null.
                listProduct[i].Battery = this.importBoolConverter(listObjectColumn[i].BatteryStr);
                listProduct[i].IsPureBattery = this.importBoolConverter(listObjectColumn[i].PureBatteryStr);
                listProduct[i].IsLiquid = this.importBoolConverter(listObjectColumn[i].IsLiquidStr);
                // Every imported product is marked as on sale, whatever the sheet says.
                listProduct[i].OnSale = true;
                if (!string.IsNullOrWhiteSpace(listObjectColumn[i].MoreSku))
                {
                    // Each line of the cell becomes one extra SKU name, so a cell holding two
                    // lines gives two MoreSkuInfo entries; the parts are not trimmed, so a
                    // carriage return before the line break stays part of the name.
                    string[] moreSkus = listObjectColumn[i].MoreSku.Split('\n');
                    listProduct[i].MoreSku = moreSkus.Select(s => new MoreSkuInfo() { SkuName = s }).ToList();
                }
                listInvetory[i].ProductInfo = listProduct[i];
                // RefOrderProductId is the 1-based row position within this import, and
                // RefOrderType marks the rows as a normal import.
                listInvetory[i].RefOrderProductId = i + 1;
                listInvetory[i].RefOrderType = ImportType.Normal;
                listInvetory[i].ImportNo = importNo;
                // Each row goes in its own ImportInventory call together with the shared storage
                // conditions; an exception here ends the loop at that row.
                InventoryBLL.EnsureInstance().ImportInventory(listInvetory[i], storageConditions);
            }
        }

        /// <summary>
        /// Combination import, run through ThreadProxy after ExcelImports_Click. It applies the
        /// same batch check and per-row preparation as ExcelImport, then gathers rows into
        /// Combinations entries and sends each non-empty entry to ImportInventorys with the
        /// replace-quantity choice.
        /// </summary>
        private void ExcelImports(Product[] listProduct, InventoryEntity[] listInvetory, ObjectColum[] listObjectColumn, Combinations[] listCombination, bool isReplaceQuantity)
        {
            listProduct = listProduct.Where(s => !string.IsNullOrWhiteSpace(s.Sku)).ToArray();
            string importNo = string.Empty;
            var importNoArray = listObjectColumn.Select(p => p.ImportNo);
            if (importNoArray != null && importNoArray.Count() > 0)
            {
                var importNos = importNoArray.Where(s => !string.IsNullOrWhiteSpace(s));
                var countImport = importNos.Distinct().Count();
                if (countImport == 0 || countImport == 1)
                {
                    importNo = importNos.FirstOrDefault();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("不可同时导入多个批次编号的数据，且批次编号不可有空值");
                    return;
                }
            }
            if (ApiClient.GetInventoryClient().ExistImportNo(importNo))
            {
                MessageBoxHelper.ShowMessage($"当前导入的批次编号{importNo}已存在，不可重复导入！");
                return;
            }
            var length = listProduct.Length;
            var i = 0;
            // index holds the position of the most recent row that carried a CombinationSku; later
            // rows without one join that row's group.
            var index = -1;
            for (i = 0; i < length; i++)
            {
                listInvetory[i].ConversionRatio = listInvetory[i].ConversionRatio == 0 ? 1 : listInvetory[i].ConversionRatio;
                listProduct[i].CategoryId = InventoryCategoryBLL.Current.Categories.Where(m => m.Name == listObjectColumn[i].CategoryName).FirstOrDefault()?.Id;
                listProduct[i].Battery = this.importBoolConverter(listObjectColumn[i].BatteryStr);
                listProduct[i].IsPureBattery = this.importBoolConverter(listObjectColumn[i].PureBatteryStr);
                listProduct[i].IsLiquid = this.importBoolConverter(listObjectColumn[i].IsLiquidStr);
                listProduct[i].OnSale = true;
                listInvetory[i].ProductInfo = listProduct[i];
                listInvetory[i].RefOrderProductId = i + 1;
                listInvetory[i].RefOrderType = ImportType.Normal;
                listInvetory[i].ImportNo = importNo;
                // Grouping rule: a row with a CombinationSku starts a group at its own position; a
                // row without one joins the latest group unless its IsCombination cell is 否, in
                // which case it stays alone in its own entry. Example: row 0 has C1 with SKU A,
                // row 1 is blank with SKU B, row 2 is blank with 否 and SKU D; the result is C1
                // holding A and B, row 2 holding D, and row 1's own entry left empty.
                if (string.IsNullOrWhiteSpace(listCombination[i].CombinationSku))
                {
                    if (listCombination[i].IsCombination != "否")
                    {
                        listCombination[index].Products.Add(listInvetory[i]);
                    }
                    else
                    {
                        listCombination[i].Products.Add(listInvetory[i]);
                    }
                }
                else
                {
                    index = i;
                    listCombination[index].Products.Add(listInvetory[i]);
                }
            }
            // Entries that received no rows, like those of rows merged into an earlier group, are
            // dropped before importing.
            var combinations = listCombination.Where(o => o.Products.Count() > 0)?.ToArray();
            if (combinations != null && combinations.Count() > 0)
            {
                for (int j = 0; j < combinations.Count(); j++)
                {
                    // Progress counts groups, not rows; with two groups the second pass shows 2/2.
                    this._viewModel.WaitMessage = $"正在导入{j + 1}/{combinations?.Count()}";
                    VirtualSku virtualSku = new VirtualSku();
                    // The virtual SKU takes its code, remark and extra SKUs from the row that
                    // started the group.
                    virtualSku.Sku = combinations[j].CombinationSku;
                    virtualSku.Remark = combinations[j].CombinationRemark;

                    if (!string.IsNullOrWhiteSpace(combinations[j].MoreSku))
                    {
                        string[] moreSkus = combinations[j].MoreSku.Split('\n');
                        virtualSku.MoreSku = moreSkus.Select(s => new MoreSkuInfo() { SkuName = s }).ToList();
                    }
                    try
                    {
                        // A group with no combination code, or whose starting row says 否, is
                        // imported as plain products with a null virtual SKU; otherwise its rows
                        // are imported under the virtual SKU.
                        if (string.IsNullOrWhiteSpace(virtualSku.Sku) || combinations[j].IsCombination == "否")
                        {
                            InventoryBLL.EnsureInstance().ImportInventorys(null, combinations[j].Products.ToArray(), isReplaceQuantity);
                        }
                        else
                        {
                            InventoryBLL.EnsureInstance().ImportInventorys(virtualSku, combinations[j].Products.ToArray(), isReplaceQuantity);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing group shows its message and the loop moves on, so later groups
                        // are still imported.
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }
            }
        }


        /// <summary>
        /// Maps the sheet's yes/no text: exactly 是 gives true, exactly 否 gives false, and blank or
        /// any other text, including the same word with surrounding spaces, gives null so the field
        /// stays unset.
        /// </summary>
        private bool? importBoolConverter(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return null;
            }

            if (input.Equals("是"))
            {
                return true;
            }

            if (input.Equals("否"))
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Extra per-row text fields that the sheet reader fills alongside Product and
        /// InventoryEntity; ExcelImport and ExcelImports turn them into category Ids, flags, the
        /// batch number and extra SKUs.
        /// </summary>
        class ObjectColum
        {
            public string CategoryName { get; set; }
            public string BatteryStr { get; set; }
            public string PureBatteryStr { get; set; }
            public string IsLiquidStr { get; set; }

            public string ImportNo { get; set; }

            public string MoreSku { get; set; }
        }

        /// <summary>
        /// Per-row combination fields from the sheet; the constructor gives each instance an empty
        /// Products list, which ExcelImports fills with the rows that belong to that group.
        /// </summary>
        public class Combinations
        {
            public Combinations()
            {
                this.Products = new List<InventoryEntity>();
            }
            public string CombinationSku { get; set; }

            public string IsCombination { get; set; }
            public string CombinationRemark { get; set; }

            public List<InventoryEntity> Products { get; set; }

            public string MoreSku { get; set; }
        }

        /// <summary>
        /// Excel Import
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExcelImport_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_Excel_Import);
            // The dialog returns a tuple whose two parts feed GetTableSource, or null when
            // cancelled, in which case nothing happens.
            var mapping = ImportExeclMapping.ShowDialog(GetExcelMappingColumn(), "ImportStorageForExcel", null, Visibility.Collapsed, "库存货币单位为人民币(￥)");
            if (mapping != null)
            {
                _viewModel.IsWaiting = true;
                ImportExcelBLL bll = new ImportExcelBLL();
                // The same source is read three times into separate arrays that stay aligned by
                // row index, which ExcelImport relies on.
                var listProduct = bll.GetTableSource<Product>(mapping.Item1, mapping.Item2);
                var listInvetory = bll.GetTableSource<InventoryEntity>(mapping.Item1, mapping.Item2);
                var listObjectColumn = bll.GetTableSource<ObjectColum>(mapping.Item1, mapping.Item2);
                // A read error stops the import before ThreadProxy is called and resets the
                // waiting state set above.
                if (!string.IsNullOrEmpty(bll.ErrorMessage))
                {
                    MessageBoxHelper.ShowMessage("导入失败!" + bll.ErrorMessage);
                    _viewModel.IsWaiting = false;
                    return;
                }

                // Ticking any checkbox in the mapping dialog sets isReplaceQuantity for the whole
                // import.
                var isCheckBox = mapping.Item1.Any(m => m.IsCheckBox == true);

                // Each IsCover flag is true when the mapping entry at a fixed position has an
                // AttrValue, so these positions depend on the order built by
                // GetExcelMappingColumn.
                StorageConditions condition = new StorageConditions()
                {
                    IsCoverNullData = false,
                    isReplaceQuantity = isCheckBox,
                    IsCoverName = mapping.Item1[6].AttrValue != null,
                    IsCoverImageUrl = mapping.Item1[8].AttrValue != null,
                    IsCoverProperty = mapping.Item1[9].AttrValue != null,
                    IsCoverCHDeclareName = mapping.Item1[12].AttrValue != null,//中文报关品名
                    IsCoverENDeclareName = mapping.Item1[13].AttrValue != null,//英文报关品名
                    IsCoverUrl = mapping.Item1[14].AttrValue != null,//产品URL
                    IsCoverPositions = mapping.Item1[15].AttrValue != null,//仓位
                    IsCoverRemark = mapping.Item1[16].AttrValue != null,
                    IsCoverCustomsCode = mapping.Item1[20].AttrValue != null,
                };
                // ExcelImport runs with the three arrays and the conditions, and the view model's
                // ImprotExcelCallBack handles completion.
                ThreadProxy.Execute<Product[], InventoryEntity[], ObjectColum[], StorageConditions>(ExcelImport, listProduct, listInvetory, listObjectColumn, condition, _viewModel.ImprotExcelCallBack);
            }
        }

        private void ExportExcel_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag, converted to bool, picks between the full and the quick export; a
            // null Tag converts to false. The same value decides what is recorded and is passed to
            // the view model.
            var btn = sender as ToolButton;
            if (Convert.ToBoolean(btn.Tag))
            {
                FunctionRecord.Current.Record(GtaFunctions.StorageManage_ExportExcel);
            }
            else
            {
                FunctionRecord.Current.Record(GtaFunctions.StorageManage_QuickExportExcel);
            }
            _viewModel.ExportExcel(Convert.ToBoolean(btn.Tag));
        }

        private void ExportExcelSelect_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_ExportExcelSelect);

            // Exports only the selected products; with nothing selected IsCheck shows its prompt
            // and nothing is exported.
            if (IsCheck())
            {
                _viewModel.ExportExcel(this.GetSelectedItems());
            }
        }
        #endregion

        /// <summary>
        /// 打开营销记录窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PurchaseOrder_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_PurchaseOrder);

            var win = new PurchaseNote();
            win.Owner = Window.GetWindow(this);
            win.ShowDialog();
        }

        /// <summary>
        /// 添加快捷筛选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddFilter_Click(object sender, RoutedEventArgs e)
        {
            // The view model's filters are reloaded only when the dialog returns true.
            var win = new InventoryFilter() { Owner = Window.GetWindow(this) };
            if (win.ShowDialog() == true)
            {
                this._viewModel.UpdateFilters();
            }
        }

        private void EditorFilter_Click(object sender, RoutedEventArgs e)
        {
            // The filter to edit travels in the clicked Hyperlink's Tag.
            var filter = (sender as Hyperlink).Tag as FilterInfo;
            var win = new InventoryFilter(filter) { Owner = Window.GetWindow(this) };
            if (win.ShowDialog() == true)
            {
                this._viewModel.UpdateFilters();
            }

        }

        /// <summary>
        /// 新增进销存记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Record_Click(object sender, RoutedEventArgs e)
        {
            // The product comes from the row's hyperlink Tag, not from the list selection; only
            // single products open their record window, scoped to the product Id.
            var product = (sender as Hyperlink).Tag as Product;
            if (product.IsCombinationSku == false)
            {
                var win = new InventoryRecord(null, product.Id) { Owner = Window.GetWindow(this) };
                win.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("组合sku不允许编辑!");
            }
        }

        /// <summary>
        /// 分类管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CategoryManage_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_CategoryManage);

            var win = new InventoryCategory() { Owner = Window.GetWindow(this) };
            win.ShowDialog();
        }

        /// <summary>
        /// 批量新增指定sku库存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalImport_Click(object sender, RoutedEventArgs e)
        {
            // Same import window as Import_Click, but modal.
            var win = new ImportTheShopProduct();
            win.ShowDialog();
        }

        /// <summary>
        /// 选择店铺盘点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void edit_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StockCheckOnShop);
            // The shop dialog starts from the current shop; a confirmed choice opens a modeless
            // counting window for that shop, passing true here and false in editPlatform_Click.
            var select = new SelectImportShop(AppContext.CurrentShop, true) { Owner = Window.GetWindow(this) };
            if (select.ShowDialog() == true)
            {
                InventoryCheck inventory = new InventoryCheck(select.SelectedShop, true);
                inventory.Show();
            }
        }

        private void editPlatform_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StockCheckOnPlatform);
            // Same flow as edit_Click, differing only in passing false to InventoryCheck.
            var select = new SelectImportShop(AppContext.CurrentShop, true) { Owner = Window.GetWindow(this) };
            if (select.ShowDialog() == true)
            {
                InventoryCheck inventory = new InventoryCheck(select.SelectedShop, false);
                inventory.Show();
            }
        }

        /// <summary>
        /// 库存预警
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InvertoryWarning_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageManage_InvertoryWarning);

            // The view model's filter-change handler is detached while the warning window is open
            // and attached again after the modal call returns, so filter changes raised by the
            // shared BLL meanwhile do not reach the view model.
            this._viewModel._inventoryBLL.OnSelectFilterChange -= _viewModel._inventoryBLL_OnSelectFilterChange;
            var win = new InventoryWarning() { Owner = Window.GetWindow(this) };
            win.ShowDialog();
            this._viewModel._inventoryBLL.OnSelectFilterChange += _viewModel._inventoryBLL_OnSelectFilterChange;
        }

        private void CopySku_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                // The selected SKUs are joined one per line for the clipboard; for example A1 and
                // B2 give two lines.
                List<string> list = new List<string>();
                foreach (var item in this.GetSelectedItems())
                {
                    list.Add(item.Sku);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, list));
            }
        }
        private void CopyProperty_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                // Same as CopySku_Click but with Property; a null value becomes an empty line in
                // the joined text.
                List<string> list = new List<string>();
                foreach (var item in this.GetSelectedItems())
                {
                    list.Add(item.Property);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, list));
            }
        }

        private void CopyRemark_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                // Same pattern for Remark, one line per selected product in selection order.
                List<string> list = new List<string>();
                foreach (var item in this.GetSelectedItems())
                {
                    list.Add(item.Remark);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, list));
            }
        }
        private void CopyPositions_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                // Same pattern for Positions, one line per selected product in selection order.
                List<string> list = new List<string>();
                foreach (var item in this.GetSelectedItems())
                {
                    list.Add(item.Positions);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, list));
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {

                // The quantity starts at 0 and the dialog must be confirmed with a value above 0;
                // zero or negative input does nothing.
                int mediationDegree = 0;
                if (InputDialog.ShowInputDialog("请输入采购数量", ref mediationDegree) && mediationDegree > 0)
                {
                    // As in MoveTo, any combination SKU in the selection blocks the whole
                    // operation.
                    if (this.listView.SelectedItems.Cast<Product>().ToList().Where(o => o.IsCombinationSku == true).Count() == 0)
                    {
                        _viewModel.IsWaiting = true;
                        // The selection is cast to Product and passed with the quantity to
                        // InsertInvertoryPurchaseOrder, and the view model's own callback handles
                        // completion.
                        ThreadProxy.Execute<List<Product>, int, object>(_viewModel.InsertInvertoryPurchaseOrder, this.listView.SelectedItems.Cast<Product>().ToList(), mediationDegree, _viewModel.InsertInvertoryPurchaseOrderCallback);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("该操作不能选择组合Sku");
                    }

                }
            }
        }

        private void InventorySummary_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.StorageInvertoryRecordSummary);

            // An Id of 0 opens the summary without a product, whereas RecordSummary_Click passes
            // one product's Id.
            var win = new InventoryRecordSummary(0);
            win.ShowDialog();
        }

        private void InventoryStatus_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.InventoryStatus);
            _viewModel.ShowInventoryStockMessage();
        }

        private void InventoryOrder_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.InventoryOrder);
            // Starts the counting chain: IsWaiting stays set through IsCountingInventory and, if
            // the chain goes on, SwitchIsCountingInventory, and is cleared by whichever callback
            // ends it.
            this._viewModel.IsWaiting = true;
            ThreadProxy.Execute<bool>(this.IsCountingInventory, this.IsCountingInventoryCallback);
        }

        private void StartStock_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.InventoryStock);
            // This entry skips the check for a count already in progress and switches counting on
            // as soon as the user confirms.
            if (MessageBoxHelper.ConfirmYesNo("开启盘点会锁定产品不允许出入库，是否开启？"))
            {
                this._viewModel.IsWaiting = true;
                ThreadProxy.Execute<bool>(this.SwitchIsCountingInventory, this.SwitchIsCountingInventoryCallback);
            }
        }

        /// <summary>
        /// Generic completion: clears the waiting state and message, and shows a message only on
        /// error.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult e)
        {
            this._viewModel.IsWaiting = false;
            this._viewModel.WaitMessage = string.Empty;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
        }

        private bool IsCountingInventory()
        {
            // Asks the inventory API whether a stock count is running; the callback reads the
            // answer as a bool from Result.
            return ApiClient.GetInventoryClient().IsCountingInventory();
        }

        private void IsCountingInventoryCallback(ThreadProxyCallbackResult e)
        {

            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                this._viewModel.IsWaiting = false;
                return;
            }
            // If no count is running the chain goes straight on; if one is, the user decides.
            // Going on keeps IsWaiting set for the next call, and declining clears it.
            if (!(bool)e.Result || MessageBoxHelper.ConfirmYesNo("已存在进行中的盘点，是否继续？"))
            {
                ThreadProxy.Execute<bool>(this.SwitchIsCountingInventory, this.SwitchIsCountingInventoryCallback);
            }
            else
            {
                this._viewModel.IsWaiting = false;
            }
        }

        private bool SwitchIsCountingInventory()
        {
            // Switches counting on through the API; the callback does not look at the returned
            // value.
            return ApiClient.GetInventoryClient().SwitchIsCountingInventory(true);
        }

        private void SwitchIsCountingInventoryCallback(ThreadProxyCallbackResult e)
        {
            this._viewModel.IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }

            // The counting window opens modally only after a switch without error.
            var window = new InventoryStock();
            window.ShowDialog();
        }

        private void InventoryStockList_Click(object sender, RoutedEventArgs e)
        {
            //记录软件功能被使用
            FunctionRecord.Current.Record(GtaFunctions.InventoryStockList);
            var window = new InventoryStockList();
            window.ShowDialog();
        }

        private void WarningSetting_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 进销存记录简报
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RecordSummary_Click(object sender, RoutedEventArgs e)
        {
            // The product comes from the hyperlink Tag; combination SKUs get a message instead of
            // the summary window.
            var product = (sender as Hyperlink).Tag as Product;
            if (product.IsCombinationSku == false)
            {
                var win = new InventoryRecordSummary(product.Id) { Owner = Window.GetWindow(this) };
                win.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("组合Sku不允许编辑");
            }
        }

        /// <summary>
        /// 组合sku
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CombinationSku_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                // Acts on the primary SelectedItem even when more rows are selected: a single
                // product opens the combination list for it, a combination SKU opens its linkage
                // window.
                Product temps = (Product)this.listView.SelectedItem;
                if (temps.IsCombinationSku != true)
                {
                    var window = new VirtualSkuList(this._viewModel._inventoryBLL, temps);
                    window.ShowDialog();
                }
                else
                {
                    var win = new InventoryLinkage(temps, null);
                    win.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 调整库存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdjustQuantity_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                // Exactly one product must be selected; IsCheck has already ruled out zero, and
                // more than one is refused here.
                if (this.GetSelectedItems().Count > 1)
                {
                    MessageBoxHelper.ShowMessage("不能选择多个同时编辑！");
                    return;
                }
                Product temps = (Product)this.listView.SelectedItem;
                if (temps.IsCombinationSku == false)
                {
                    var window = new ManualEditInventory(temps, this._viewModel._inventoryBLL) { Owner = Window.GetWindow(this) };
                    // The list reloads only when the edit dialog returns true.
                    if (window.ShowDialog() == true)
                    {
                        this._viewModel.LoadDatas();
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage("该操作不能选择组合Sku");
                }
            }
        }

        /// <summary>
        /// Completion that clears the waiting state and message, then shows either the error or the
        /// Result as text.
        /// </summary>
        private void AdjustQuantityCallBack(ThreadProxyCallbackResult e)
        {
            this._viewModel.IsWaiting = false;
            this._viewModel.WaitMessage = string.Empty;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage((e.Result).ToString());
        }

        /// <summary>
        /// 编辑产品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditProduct_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                // Opens the editor for the primary selected product's SKU, modeless but owned by
                // the page's window.
                var win = new AddInventory((this.listView.SelectedItem as Product).Sku) { Owner = Window.GetWindow(this) };
                win.Show();

            }
        }

        /// <summary>
        /// 查看单品销售记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductSalesReport_Click(object sender, RoutedEventArgs e)
        {
            if (IsCheck())
            {
                var item = this.listView.SelectedItem as Product;
                // Single products open their sales report modally; combination SKUs get a message
                // instead.
                if (item.IsCombinationSku == false)
                {
                    var win = new ProductSalesReport(item) { Owner = Window.GetWindow(this) };
                    win.ShowDialog();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("该操作不能选择组合Sku");
                }

            }
        }

        /// <summary>
        /// ExcelImports
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExcelImports_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxHelper.ShowMessage("模板的样式可以在导出选项里下载.");
            // The user is pointed to the template download first; the mapping dialog then uses the
            // combination column list.
            var mapping = ImportExeclMapping.ShowDialog(GetExcelMappingColumn(true), "ImportStorageForExcel", null, Visibility.Collapsed, "库存货币单位为人民币(￥)");
            if (mapping != null)
            {
                _viewModel.IsWaiting = true;
                ImportExcelBLL bll = new ImportExcelBLL();
                var listProduct = bll.GetTableSource<Product>(mapping.Item1, mapping.Item2);
                var listInvetory = bll.GetTableSource<InventoryEntity>(mapping.Item1, mapping.Item2);
                var listObjectColumn = bll.GetTableSource<ObjectColum>(mapping.Item1, mapping.Item2);
                // Four aligned arrays from the same source; ExcelImports pairs them by row index
                // and uses the Combinations array for grouping.
                var listCombinations = bll.GetTableSource<Combinations>(mapping.Item1, mapping.Item2);
                if (!string.IsNullOrEmpty(bll.ErrorMessage))
                {
                    MessageBoxHelper.ShowMessage("导入失败!" + bll.ErrorMessage);
                    _viewModel.IsWaiting = false;
                    return;
                }

                var isCheckBox = mapping.Item1.Any(m => m.IsCheckBox == true);
                // Unlike ExcelImport_Click no StorageConditions are built; only the checkbox
                // choice is passed on as the replace-quantity flag.
                ThreadProxy.Execute<Product[], InventoryEntity[], ObjectColum[], Combinations[], bool>(ExcelImports, listProduct, listInvetory, listObjectColumn, listCombinations, isCheckBox, _viewModel.ImprotExcelCallBack);
            }

        }

        /// <summary>
        /// 组合sku模版下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CombinationExportExcel_Click(object sender, RoutedEventArgs e)
        {
            string file = string.Empty;
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2007 文件(*.xlsx)|*.xlsx", out file, "库存组合Sku"))
            {
                try
                {
                    // The template under the executable's Inventory\ExcelTemplates folder is
                    // copied unchanged; File.Copy without overwrite throws when the target already
                    // exists, and like any other copy error this ends in the failure message.
                    System.IO.File.Copy(System.IO.Path.Combine(AppUtility.ExecPath, "Inventory", "ExcelTemplates", "库存组合Sku.xlsx"), file);
                    MessageBoxHelper.ShowMessage("导出成功");
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage("导出失败", ex.Message, false);
                }
            }
        }

        private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Only clicks on the 分类 column header change sorting; clicks on other headers are
            // ignored here.
            var column = e.OriginalSource as GridViewColumnHeader;
            if (column != null)
            {
                if (column.Content?.ToString() == "分类")
                {
                    var p = column.Column as MultiFonctionGridViewColumn;
                    _viewModel.SelectProductSortField = ProductSortField.Category;
                    if (p != null)
                    {
                        // The column's current direction sets the view model's order: Ascending
                        // gives Asc, Descending gives Desc, and no direction yet gives Desc, with
                        // the column then marked Descending so its state matches.
                        switch (p.SortDirection)
                        {
                            case System.ComponentModel.ListSortDirection.Ascending:
                                _viewModel.SelectOrderBy = OrderBy.Asc;
                                break;
                            case System.ComponentModel.ListSortDirection.Descending:
                                _viewModel.SelectOrderBy = OrderBy.Desc;
                                break;
                            case null:
                                _viewModel.SelectOrderBy = OrderBy.Desc;
                                p.SortDirection = System.ComponentModel.ListSortDirection.Descending;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 打印库存Sku excel导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportExcelNumber_Click(object sender, RoutedEventArgs e)
        {
            // The column choice is kept in a file next to the template with the .config extension,
            // for example 库存Sku.config for 库存Sku.xls.
            var exportInfo = new ExcelTemplateInfo(System.IO.Path.Combine(AppUtility.ExecPath, "Inventory", "ExcelTemplates", "库存Sku.xls"), 0, null);
            string configFile = System.IO.Path.ChangeExtension(exportInfo.TemplateFile, ".config");
            var win = new SelectExportColumns(BLL.ExcelTemplate.GetTemplateColumns(exportInfo).ExcelColumns, configFile);
            if (win.ShowDialog() == true)
            {
                var columns = win.SelectedColumns;
                // Only a confirmed column choice reaches Export.
                this._viewModel.Export(columns);
            }
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BarcodePrinting_Click(object sender, RoutedEventArgs e)
        {
            // Prints barcodes for the product held in the clicked hyperlink's Tag.
            var pro = (sender as Hyperlink).Tag as Product;
            var win = new BarcodePrinting(pro);
            win.ShowDialog();
        }
        private void AddCombination_Click(object sender, RoutedEventArgs e)
        {
            // Opens the linkage window with no product for the add-combination action.
            var win = new InventoryLinkage(null, null);
            win.ShowDialog();
        }
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // Same linkage window with the row's product and a third argument of true for the copy
            // action.
            var win = new InventoryLinkage((sender as Hyperlink).Tag as Product, null, true);
            win.ShowDialog();
        }
    }
}
