/*
 * A WPF user control that lists an order's products in a grid and lets the user edit, add or
 * delete them, look up where a product is sourced, copy fields of selected rows to the clipboard
 * and choose which columns show. Editing goes through modal dialogs and is gated by the order's
 * archive flag and its wait-send local state. Source lookup runs on a BackgroundWorker whose
 * handler pair is picked from the current shop's source-view setting; IsWaiting is raised before
 * the worker starts and cleared when it completes. The column layout is read from and saved to
 * stored config under a fixed key, and the full XAML column set captured at construction is the
 * fallback.
 */
using JSON.GTA.CaptureData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.CustomControls
{

    /// <summary>
    /// OrderProductList.xaml 的交互逻辑
    /// </summary>
    public partial class OrderProductList : UserControl
    {
        /// <summary>
        /// Snapshot of every column declared in XAML, used by the column-config dialog and the
        /// default layout; it stays null in the designer.
        /// </summary>
        private readonly JSON.GTA.Controls.MultiFonctionGridViewColumn[] _allProductColumns;
        public static readonly DependencyProperty OrderProperty = DependencyProperty.Register("Order", typeof(JSON.GTA.Ali.Entity.AliOrder), typeof(OrderProductList), new PropertyMetadata(null));
        /// <summary>
        /// Business object used for deletion; when the host leaves it null, deleting is refused
        /// with a message.
        /// </summary>
        public static readonly DependencyProperty OrderBLLProperty = DependencyProperty.Register("OrderBLL", typeof(JSON.GTA.Ali.BLL.Order), typeof(OrderProductList), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to false and is changed with SetCurrentValue during source lookup, so a binding
        /// set on it by the host is not replaced.
        /// </summary>
        public static readonly DependencyProperty IsWaitingProperty = DependencyProperty.Register("IsWaiting", typeof(Boolean), typeof(OrderProductList), new PropertyMetadata(false));

        /// <summary>
        /// Key under which the chosen columns, widths and filter ranges are read and saved.
        /// </summary>
        const string ProductGridViewConfigKey = "Ali.OrderProductList";


        public OrderProductList()
        {
            InitializeComponent();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Must run before UpdateProductVeiwColumns, which clears productGridView.Columns
                // and re-adds only the configured ones; capturing later would lose hidden columns
                // for good. The cast throws if any XAML column is not a
                // MultiFonctionGridViewColumn.
                _allProductColumns = productGridView.Columns.Cast<JSON.GTA.Controls.MultiFonctionGridViewColumn>().ToArray();
                UpdateProductVeiwColumns();
            }
        }


        /// <summary>
        /// 订单信息
        /// </summary>
        public JSON.GTA.Ali.Entity.AliOrder Order
        {
            get { return (JSON.GTA.Ali.Entity.AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }
        /// <summary>
        /// 多线程时使用同一实体操作
        /// </summary>
        public JSON.GTA.Ali.BLL.Order OrderBLL
        {
            get { return (JSON.GTA.Ali.BLL.Order)GetValue(OrderBLLProperty); }
            set { SetValue(OrderBLLProperty, value); }
        }
        /// <summary>
        /// 是否处于等待状态
        /// </summary>
        public Boolean IsWaiting
        {
            get { return (Boolean)GetValue(IsWaitingProperty); }
            set { SetValue(IsWaitingProperty, value); }
        }

        #region EditedProductItem

        /// <summary>
        /// 双击单元格备注内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // When TryFindElement reports a TextBox for the clicked element, the edit dialog is
            // not opened.
            if (!ControlLibrary.ControlExpand.TryFindElement<TextBox>(e.OriginalSource as DependencyObject))
            {
                // The sender is the row's ListBoxItem, whose Content is the product bound to that
                // row.
                EditProduct((sender as ListBoxItem).Content as Entity.AliOrderProduct);
            }
        }
        /// <summary>
        /// 产品列表发生刷新事件
        /// </summary>
        public event EventHandler RefreshOrderList;
        /// <summary>
        /// 编辑产品
        /// </summary>
        /// <param name="value">编辑信息</param>
        private void EditProduct(Entity.AliOrderProduct value)
        {
            // Unlike add and delete, this path checks only the archive flag and not the wait-send
            // state.
            if (!Order.IsArchive)
            {
                var result = new Views.EditOrderProduct(value)
                {
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
                // The list is asked to refresh only when the dialog returns true; the event is
                // raised with a null sender.
                if (result == true && RefreshOrderList != null)
                {
                    RefreshOrderList(null, new EventArgs());
                }
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
            }
        }

        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            // A message is shown and nothing else happens when no OrderBLL was supplied.
            if (this.OrderBLL == null)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(@"仅支持在订单管理中操作删除产品功能！");
                return;
            }
            // Order of the && matters: CanEditProduct runs first, shows its own message and stops
            // on a null or non-wait-send order, so Order.IsArchive is read only for a non-null
            // order, and the confirm prompt appears only when deletion is allowed. An archived
            // order falls through with no message.
            if (CanEditProduct() && !Order.IsArchive && ControlLibrary.MessageBoxHelper.Confirm(lang.ComfirmDeleteOrderProductMessage))
            {
                try
                {
                    // The product comes from the clicked button's Tag. Only the two exception
                    // types below are shown as messages; any other propagates.
                    OrderBLL.RemoveOrderProduct(Order, ((sender as ControlLibrary.ImageButton).Tag as Entity.AliOrderProduct));
                }
                catch (Exceptions.OrderProductNumLimitException ex)
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
                }
                catch (Exceptions.OrderHadSendException ex)
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }
        private void AddProduct_Click(object sender, RoutedEventArgs e)
        {
            // Archive is checked before CanEditProduct, so an archived order is ignored without a
            // message. The dialog result is not used and RefreshOrderList is not raised here.
            if (!Order.IsArchive && CanEditProduct())
            {
                new Views.AddOrderProduct(Order)
                {
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            }
        }
        /// <summary>
        /// True only for a non-null order whose local state is WaitSend; otherwise it shows the
        /// explanation itself, so callers need not show another.
        /// </summary>
        private Boolean CanEditProduct()
        {
            if (Order != null && Order.LocalState == Entity.AliOrderLocalState.WaitSend)
            {
                return true;
            }
            ControlLibrary.MessageBoxHelper.ShowMessage(lang.OnlyWaitSendOrderEditProductMessage);
            return false;
        }
        #endregion

        private void FindSource_Click(object sender, RoutedEventArgs e)
        {
            // A fresh worker per click; its completion handler detaches both handlers and disposes
            // it.
            BackgroundWorker worker = new BackgroundWorker();
            // With the Detail setting, DoWork only forwards the product and the completion handler
            // does the lookups and opens the custom-source dialog. Any other setting, or no
            // current shop, takes the simple path, which resolves sources on the worker thread and
            // opens or lists links.
            if (AppContext.CurrentShop != null && ((Entity.AliShopSetting)AppContext.CurrentShop.Setting).ProductSourceViewSetting == Entity.ProductSourceView.Detail)
            {
                worker.DoWork += new DoWorkEventHandler(findSourceWorker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(findSourceWorkerWorker_RunWorkerCompleted);

            }
            else
            {
                worker.DoWork += new DoWorkEventHandler(findSourceWorker_DoWorkSimple);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(findSourceWorkerWorker_RunWorkerCompletedSimple);
            }

            // Set before RunWorkerAsync so the waiting state covers the whole run; both completion
            // handlers reset it.
            this.SetCurrentValue(IsWaitingProperty, true);
            // The clicked button's Tag is the order product, passed to DoWork as e.Argument.
            worker.RunWorkerAsync((sender as ControlLibrary.ImageButton).Tag);
        }

        void findSourceWorkerWorker_RunWorkerCompletedSimple(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker was started from the UI thread, so this handler runs there and may touch
            // controls and open dialogs.
            BackgroundWorker worker = (BackgroundWorker)sender;
            worker.DoWork -= new DoWorkEventHandler(findSourceWorker_DoWorkSimple);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(findSourceWorkerWorker_RunWorkerCompletedSimple);
            worker.Dispose();
            // Cleared before the error check so the waiting state ends even when the lookup
            // failed.
            this.SetCurrentValue(IsWaitingProperty, false);
            if (e.Error != null)
            {
                // An exception from DoWork is rethrown here, after cleanup, so it surfaces on the
                // UI thread.
                throw e.Error;
            }
            var es1 = (e.Result as Entity.AliProductSource[]);
            // Three outcomes: null or empty gives the not-found message; exactly one source opens
            // its Uri directly, or does nothing if that Uri is blank; two or more are listed as
            // links in a dialog.
            if (es1 != null && es1.Length > 0)
            {
                if (es1.Length == 1)
                {
                    if (!string.IsNullOrWhiteSpace(es1[0].Uri))
                        ControlLibrary.ProcessHelper.OpenUri(es1[0].Uri);
                }
                else
                {
                    List<Inline> inlines = new List<Inline>();
                    foreach (var s in es1)
                    {
                        // Each link keeps its Uri in Tag for OpenSource_Click, gets a tooltip only
                        // when Remark is non-blank, and is followed by a line break so every
                        // source sits on its own line.
                        var hyperLink = new Hyperlink(new Run(s.Title));
                        hyperLink.Tag = s.Uri;
                        if (!string.IsNullOrWhiteSpace(s.Remark))
                        {
                            hyperLink.ToolTip = s.Remark;
                        }
                        hyperLink.Click += new RoutedEventHandler(OpenSource_Click);
                        inlines.Add(hyperLink);
                        inlines.Add(new LineBreak());
                    }
                    // The list dialog offers a single OK button, which is also its default.
                    ControlLibrary.MessageBoxHelper.ShowDialogWindow(JSON.GTA.Lang.ProductSourceTitle, inlines.ToArray(), Window.GetWindow(this), new string[] { Lang.OK }, Lang.OK);
                }
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(JSON.GTA.Lang.NotFindProductSourceMessage);
            }
        }

        /// <summary>
        /// Runs on the worker thread and touches no controls; its result goes back through
        /// e.Result.
        /// </summary>
        void findSourceWorker_DoWorkSimple(object sender, DoWorkEventArgs e)
        {
            var orderProduct = e.Argument as Entity.AliOrderProduct;
            Entity.AliProductSource[] sources = null;
            // 从SKU中加载来源
            if (!string.IsNullOrWhiteSpace(orderProduct.StoreCode))
            {
                // A SKU found by StoreCode counts only when its Url is non-blank; it then becomes
                // the only source and the product's own sources are not consulted.
                var sku = GTA.BLL.InventoryBLL.EnsureInstance().GetProductBySkuCode(orderProduct.StoreCode);
                if (sku != null && !string.IsNullOrWhiteSpace(sku.Url))
                {
                    var source1 = new Entity.AliProductSource();
                    source1.Uri = sku.Url;
                    source1.Title = sku.Name;
                    source1.Remark = sku.Remark;
                    sources = new Entity.AliProductSource[] { source1 };
                }
            }
            // Fallback when there is no store code, no SKU, or a SKU with a blank Url: for
            // example, StoreCode "" skips straight to this product lookup.
            if (sources == null)
            {
                sources = Ali.BLL.Product.EnsureInstance(orderProduct.OwnShop, false).GetProdcutSourceForLocal(orderProduct.ProductID);
            }


            // May be null or empty; the completion handler treats both as not found.
            e.Result = sources;
        }

        #region find source on global
        /// <summary>
        /// Because the matching DoWork just forwards the product, the inventory lookup, the server
        /// call and the dialog all run here on the UI thread.
        /// </summary>
        void findSourceWorkerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            worker.DoWork -= new DoWorkEventHandler(findSourceWorker_DoWork);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(findSourceWorkerWorker_RunWorkerCompleted);
            worker.Dispose();
            this.SetCurrentValue(IsWaitingProperty, false);
            if (e.Error != null)
            {
                throw e.Error;
            }
            // Any failure in the lookups or the dialog is shown as a message instead of
            // propagating.
            try
            {
                // 加载本地及云端来源
                var orderProduct = e.Result as Entity.AliOrderProduct;
                // Starts null, so the source list passed on holds only what the server returns.
                Entity.AliProductSource[] sources = null;
                // Starts empty, so with cover mode on, the server fields simply fill it; the
                // SKU-derived data goes in skuRefrence and is kept apart.
                JSON.GTA.Ali.Entity.AliProductRefrence refrence = new Entity.AliProductRefrence();
                Entity.AliProductRefrence skuRefrence = new Entity.AliProductRefrence();
                Entity.AliProductSource[] skuSources = null;
                if (!string.IsNullOrWhiteSpace(orderProduct.StoreCode))
                {
                    var sku = GTA.BLL.InventoryBLL.EnsureInstance().GetProductBySkuCode(orderProduct.StoreCode);
                    // Same rule as the simple path: a SKU is used only when its Url is non-blank,
                    // and then it also supplies the price, weight and name reference.
                    if (sku != null && !string.IsNullOrWhiteSpace(sku.Url))
                    {
                        var source1 = new Entity.AliProductSource();
                        source1.Uri = sku.Url;
                        source1.Title = sku.Name;
                        source1.Remark = sku.Remark;
                        skuSources = new Entity.AliProductSource[] { source1 };
                        skuRefrence.CostPrice = sku.UnitCost;
                        // DeclaredValue and Weight are converted to double for the reference
                        // fields.
                        skuRefrence.DeclarePrice = (double)sku.DeclaredValue;
                        skuRefrence.DeclareWeight = (double)sku.Weight;
                        skuRefrence.Remark = sku.Remark;
                        skuRefrence.TradeName = sku.Name;
                        skuRefrence.TradeNameCN = sku.CHDeclareName;
                        skuRefrence.UpdateTime = sku.UpdatedTimeUtc;
                    }
                }

                // Passing true makes server values win over anything already present; the returned
                // Boolean is not used.
                GetCustomInfoFromServer(orderProduct.OwnShop, orderProduct.ProductID, ref sources, ref refrence, true);


                // The dialog receives the inventory and the server-derived reference and source
                // sets side by side, not merged.
                var customSource = new JSON.GTA.Ali.Controls.ProductCustomSource(new Controls.ProductCustomViewModel
                {
                    OrderProduct = orderProduct,
                    InventoryProductRefrence = skuRefrence,
                    ProductRefrence=refrence,
                   ProductSource=sources,
                   InventoryProductSource=skuSources
                });
                customSource.ShowDialog();

            }
            catch (Exception ex)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 从云端获取自定义资料及来源
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="productId"></param>
        /// <param name="sources"></param>
        /// <param name="refrence"></param>
        /// <param name="isCoverLocal"></param>
        /// <returns></returns>
        private Boolean GetCustomInfoFromServer(GTA.Entity.OnlineShop shop, long productId, ref JSON.GTA.Ali.Entity.AliProductSource[] sources, ref Entity.AliProductRefrence refrence, bool isCoverLocal)
        {
            // Fetches the custom record stored for this shop id and product id; a null record
            // leaves both ref arguments unchanged.
            var item = ApiClient.GetProductClient().GetCustom(shop.ShopId, productId);
            // Sorted by SortIndex ascending before merging, so server sources not already present
            // are appended in that order.
            if (item != null && (item.SourceList?.Any() ?? false))
                item.SourceList = item.SourceList.OrderBy(s => s.SortIndex).ToArray();

            if (item != null)
            {
                // Cover mode: only non-blank strings and non-null numbers from the server
                // overwrite. Example: server TradeName "" and CostPrice 5 keep the existing
                // TradeName and set CostPrice to 5.
                if (isCoverLocal) //以服务器数据为准
                {
                    if (!string.IsNullOrWhiteSpace(item.LocalRemark))
                    {
                        refrence.Remark = item.LocalRemark;
                    }
                    if (!string.IsNullOrWhiteSpace(item.TradeName))
                    {
                        refrence.TradeName = item.TradeName;
                    }
                    if (!string.IsNullOrWhiteSpace(item.TradeNameCN))
                    {
                        refrence.TradeNameCN = item.TradeNameCN;
                    }
                    if (item.CostPrice.HasValue)
                    {
                        refrence.CostPrice = item.CostPrice;
                    }
                    if (item.DeclareWeight.HasValue)
                    {
                        refrence.DeclareWeight = item.DeclareWeight;
                    }
                    if (item.DeclarePrice.HasValue)
                    {
                        refrence.DeclarePrice = item.DeclarePrice;
                    }
                }
                else //以本地数据为准
                {
                    // Local-first mode: a server value fills a field only when the local one is
                    // blank or null, and that server value may itself be blank or null.
                    if (string.IsNullOrWhiteSpace(refrence.Remark))
                    {
                        refrence.Remark = item.LocalRemark;
                    }
                    if (string.IsNullOrWhiteSpace(refrence.TradeName))
                    {
                        refrence.TradeName = item.TradeName;

                    }
                    if (string.IsNullOrWhiteSpace(refrence.TradeNameCN))
                    {
                        refrence.TradeNameCN = item.TradeNameCN;
                    }
                    if (!refrence.CostPrice.HasValue)
                    {
                        refrence.CostPrice = item.CostPrice;
                    }
                    if (!refrence.DeclareWeight.HasValue)
                    {
                        refrence.DeclareWeight = item.DeclareWeight;
                    }
                    if (!refrence.DeclarePrice.HasValue)
                    {
                        refrence.DeclarePrice = item.DeclarePrice;
                    }
                }
                // Taken from the server in both modes whenever a record exists.
                refrence.UpdateTime = item.UpdateTime;
                // The source array is replaced only when the server list is non-null; otherwise
                // the caller's sources stay as they were.
                if (item.SourceList != null)
                {
                    var tmpsSources = new List<Entity.AliProductSource>();
                    // Existing sources keep their positions; server entries with no Id match are
                    // appended after them.
                    if (sources != null)
                        tmpsSources.AddRange(sources);
                    foreach (var sItem in item.SourceList)
                    {
                        // Matching is by Id; a match updates that entry, and no match (-1) adds a
                        // new one.
                        int index = tmpsSources.IndexOf(tmp => tmp.Id == sItem.Id);
                        if (index != -1)
                        {
                            if (isCoverLocal) //以服务器数据为准
                            {
                                if (!string.IsNullOrWhiteSpace(sItem.Title))
                                {
                                    tmpsSources[index].Title = sItem.Title;
                                }
                                if (!string.IsNullOrWhiteSpace(sItem.Uri))
                                {
                                    tmpsSources[index].Uri = sItem.Uri;
                                }
                                if (!string.IsNullOrWhiteSpace(sItem.Remark))
                                {
                                    tmpsSources[index].Remark = sItem.Remark;
                                }
                                // In both modes the position index is always taken from the
                                // server's SortIndex.
                                tmpsSources[index].Index = sItem.SortIndex;
                            }
                            else //以本地数据为准
                            {
                                if (string.IsNullOrWhiteSpace(tmpsSources[index].Title))
                                {
                                    tmpsSources[index].Title = sItem.Title;

                                }
                                if (string.IsNullOrWhiteSpace(tmpsSources[index].Uri))
                                {
                                    tmpsSources[index].Uri = sItem.Uri;

                                }
                                if (string.IsNullOrWhiteSpace(tmpsSources[index].Remark))
                                {
                                    tmpsSources[index].Remark = sItem.Remark;
                                }
                                tmpsSources[index].Index = sItem.SortIndex;
                            }
                        }
                        else
                        {
                            // An unmatched server entry is added with all of the server's fields
                            // as they are, blank ones included.
                            var newSource = new Entity.AliProductSource();
                            newSource.Id = sItem.Id;
                            newSource.Title = sItem.Title;
                            newSource.Uri = sItem.Uri;
                            newSource.Remark = sItem.Remark;
                            newSource.Index = sItem.SortIndex;
                            tmpsSources.Add(newSource);
                        }
                    }
                    sources = tmpsSources.ToArray();
                }
            }
            // Returns true whenever it does not throw, whether or not a record was found.
            return true;
        }

        private void OpenSource_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the source Uri set when the link list was built.
            ControlLibrary.ProcessHelper.OpenUri((sender as Hyperlink).Tag.ToString());
        }

        #endregion

        /// <summary>
        /// The detailed path does no work off the UI thread; it only hands the product on through
        /// e.Result to the completion handler.
        /// </summary>
        void findSourceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var orderProduct = e.Argument as Entity.AliOrderProduct;


            e.Result = orderProduct;
        }

        /// <summary>
        /// 产品列表设置按钮
        /// </summary>
        private void ProductSetting_Click(object sender, RoutedEventArgs e)
        {
            // The config dialog gets every captured column plus the currently resolved display
            // columns so it can mark which are shown.
            var window = new ControlLibrary.GridViewConfig(new System.Collections.ObjectModel.ObservableCollection<ControlLibrary.GridViewColumnConfig>(ControlLibrary.GridViewColumnConfig.Create(this, _allProductColumns, GetProductDisplayColumns())));
            window.Owner = Window.GetWindow(this);
            var dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                // Saved and applied only when the dialog returns true; the grid is then rebuilt
                // from the saved config.
                ControlLibrary.GridViewColumnConfig.Save(ProductGridViewConfigKey, window.DisplayColumns);
                UpdateProductVeiwColumns();
            }
        }
        /// <summary>
        /// 更新产品列表视图
        /// </summary>
        private void UpdateProductVeiwColumns()
        {
            // Columns are cleared and re-added from the same instances declared in XAML, so
            // settings written onto them carry over.
            productGridView.Columns.Clear();
            foreach (JSON.GTA.Controls.MultiFonctionGridViewColumn item in GetProductDisplayColumns())
            {
                productGridView.Columns.Add(item);
            }
        }
        /// <summary>
        /// 获取产品列表显示的列
        /// </summary>
        /// <returns></returns>
        private List<JSON.GTA.Controls.MultiFonctionGridViewColumn> GetProductDisplayColumns()
        {
            var productColumns = new List<JSON.GTA.Controls.MultiFonctionGridViewColumn>();
            // Each saved entry is resolved by name with FindName; names with no matching column
            // are skipped, and the width, plus the filter range when IsFilterRange is set, are
            // written onto the shared column.
            var setting = ControlLibrary.GridViewColumnConfig.Read(ProductGridViewConfigKey);
            if (setting != null && setting.Length > 0)
            {
                foreach (var column in setting)
                {
                    var multi = this.FindName(column.Name) as JSON.GTA.Controls.MultiFonctionGridViewColumn;
                    if (multi != null)
                    {
                        multi.Width = column.Width;
                        if (column.IsFilterRange)
                            multi.FilterRange = column.FilterRange;
                        productColumns.Add(multi);
                    }
                }
            }
            // Used when nothing is stored or no saved name resolves: every captured column except
            // the three package-dimension columns.
            if (productColumns.Count == 0)
            {
                productColumns.AddRange(_allProductColumns);
                productColumns.Remove(PackageLengthColumn);
                productColumns.Remove(PackageWidthColumn);
                productColumns.Remove(PackageHeightColumn);
            }
            return productColumns;
        }
        #region 快捷复制数据

        /// <summary>
        /// True when at least one row is selected; every copy handler does nothing otherwise.
        /// </summary>
        public bool IsSelected => orderProductList.SelectedItems.Count > 0;

        private void Copy_Title(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                var title = new List<string>();
                // One line per selected product, joined with newlines before it goes to the
                // clipboard.
                foreach (var p in orderProductList.GetSelectedItems<Entity.AliOrderProduct>())
                {
                    title.Add(p.ProductName);
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, title));
            }
        }
        private void Copy_Remark(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                var remark = new List<string>();
                foreach (var p in orderProductList.GetSelectedItems<Entity.AliOrderProduct>())
                {
                    remark.Add(p.Remark);
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, remark));
            }
        }
        private void Copy_Attribute(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                var analyzeSku = new List<string>();
                foreach (var p in orderProductList.GetSelectedItems<Entity.AliOrderProduct>())
                {
                    // Products with a null AnalyzeSku add nothing; every attribute becomes its own
                    // "PName:PValue" line, so a product with two attributes adds two lines.
                    if (p.AnalyzeSku != null)
                    {
                        for (int i = 0; i < p.AnalyzeSku.Length; i++)
                        {
                            string str = p.AnalyzeSku[i].PName + ":" + p.AnalyzeSku[i].PValue;
                            analyzeSku.Add(str);

                        }

                    }
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, analyzeSku));
            }
        }
        private void Copy_ProductID(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                var pid = new List<long>();
                foreach (var p in orderProductList.GetSelectedItems<Entity.AliOrderProduct>())
                {
                    pid.Add(p.ProductID);
                }
                // Each ID is formatted to text by String.Join, one per line.
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, pid));
            }
        }
        private void Copy_SKU(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                var sku = new List<string>();
                foreach (var p in orderProductList.GetSelectedItems<Entity.AliOrderProduct>())
                {
                    sku.Add(p.StoreCode);
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, sku));
            }
        }
        #endregion


        private void OpenUri_Click(object sender, RoutedEventArgs e)
        {
            // The link's Tag holds the product ID, which is placed into a fixed product-page URL
            // pattern and opened.
            var productID = (sender as Hyperlink).Tag.ToString();
            JSON.GTA.Utilities.WebUtility.OpenUrl(string.Format("http://www.aliexpress.com/item/aa/{0}.html", productID));
        }
    }
}
