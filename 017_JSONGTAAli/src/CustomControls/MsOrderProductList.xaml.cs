using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Ali.Views;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ImageButton = JSON.GTA.ControlLibrary.ImageButton;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MsOrderProductList.xaml 的交互逻辑
    /// </summary>
    public partial class MsOrderProductList : System.Windows.Controls.UserControl
    {
        #region 属性或方法
        public static readonly DependencyProperty OrderProperty =
          DependencyProperty.Register("Order", typeof(AliOrder), typeof(MsOrderProductList), new PropertyMetadata(null));

        public static readonly DependencyProperty MsOrderBLLProperty =
            DependencyProperty.Register("MsOrderBLL", typeof(MSOrderBLL), typeof(MsOrderProductList), new PropertyMetadata(null));

        public static readonly DependencyProperty IsWaitingProperty =
           DependencyProperty.Register("IsWaiting", typeof(bool), typeof(MsOrderProductList), new PropertyMetadata(false));

        public AliOrder Order
        {
            get { return (AliOrder)this.GetValue(OrderProperty); }
            set { this.SetValue(OrderProperty, value); }
        }

        public MSOrderBLL MsOrderBLL
        {
            get { return (MSOrderBLL)this.GetValue(MsOrderBLLProperty); }
            set { this.SetValue(MsOrderBLLProperty, value); }
        }

        public bool IsWaiting
        {
            get { return (bool)this.GetValue(IsWaitingProperty); }
            set { this.SetValue(IsWaitingProperty, value); }
        }

        private readonly MultiFonctionGridViewColumn[] _allProductColumns;
        #endregion

        public MsOrderProductList()
        {
            this.InitializeComponent();

            // In the designer the column list is not captured and no saved layout is applied.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The full set of columns is captured before the grid is rebuilt from the saved
                // config, because UpdateProductVeiwColumns clears productGridView.Columns.
                _allProductColumns = productGridView.Columns.Cast<MultiFonctionGridViewColumn>().ToArray();
                UpdateProductVeiwColumns();
            }
        }

        private void ProductItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks that start inside a TextBox are ignored, so editing text in a cell
            // does not open the edit dialog.
            if (ControlExpand.TryFindElement<TextBox>(e.OriginalSource))
            {
                return;
            }
            // The double-click event comes from the ListBoxItem container, so its Content is the
            // bound product.
            EditProduct((sender as ListBoxItem).Content as AliOrderProduct);
        }

        public event EventHandler BatchUpdateProductDeclareInfos;

        /// <summary>
        /// This throws a NullReferenceException if no handler is subscribed, since the event is
        /// raised without a null check.
        /// </summary>
        private void BatchUpdateProductDeclareInfo(object sender, EventArgs e)
        {
            BatchUpdateProductDeclareInfos(sender, e);
        }

        public event EventHandler RefreshOrderList;

        #region 编辑产品

        /// <summary>
        /// Archived orders are read-only. A refresh and an operation log entry happen only when the
        /// edit dialog returns true.
        /// </summary>
        private void EditProduct(AliOrderProduct value)
        {
            if (this.Order.IsArchive == false)
            {
                EditOrderProduct editOrderProduct = new EditOrderProduct(value);
                editOrderProduct.Owner = Window.GetWindow(this);
                var result = editOrderProduct.ShowDialog();
                if (result == true)
                {
                    if (RefreshOrderList != null)
                    {
                        RefreshOrderList(null, new EventArgs());
                    }
                    //保存操作日志
                    OperatingRecordBLL.Current.SaveAliOperatingRecord(value.Order.CurrentShop, new OperatingRecordClass[] {
                    new OperatingRecordClass(value.OrderID, DateTime.Now, OperatingRecordEnum.UpdateOrderProduct, $"修改产品ID:{value.ProductID}")});
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(JSON.GTA.Ali.lang.OrderArchiveNotOperate);
            }
        }

        private void EditProduct_Click(object sender, RoutedEventArgs e)
        {
            EditProduct((sender as ImageButton).Tag as AliOrderProduct);
        }
        #endregion

        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            if (this.Order.IsArchive == false)
            {
                var productItem = (sender as Hyperlink).Tag as AliOrderProduct;
                // Only custom products, or products whose owning shop has ShopId 0, may be
                // deleted. Products that came from a buyer's order can only be edited.
                if (!productItem.IsCustomOrderPro && productItem.OwnShop.ShopId != 0)
                {
                    //买家下单的产品不可删除，提示
                    MessageBoxHelper.ShowMessage("买家下单产品不可删除，只可编辑！");
                    return;
                }
                if (MessageBoxHelper.Confirm(JSON.GTA.Ali.lang.ComfirmDeleteOrderProductMessage))
                {
                    try
                    {
                        // These two exception types are reported to the user; any other exception
                        // propagates.
                        MsOrderBLL.RemoveOrderProduct(this.Order, productItem);
                    }
                    catch (OrderProductNumLimitException ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                    catch (OrderHadSendException ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }
            }
        }

        private void AddProduct_Click(object sender, RoutedEventArgs e)
        {
            if (this.Order.IsArchive == false)
            {
                // Products cannot be added to orders with country code "TR".
                if (this.Order.CountryCode == "TR")
                {
                    MessageBoxHelper.ShowMessage("土耳其订单不支持添加商品");
                    return;
                }

                // The manual shop adds products picked from the warehouse. Every other shop opens
                // the AddOrderProduct dialog.
                if (this.Order.CurrentShop == StaticConfiguration.ManualOnlineShop)
                {
                    var warehouseProduct = new JSON.GTA.Ali.Views.ManualOrder.WarehouseProduct();
                    if (warehouseProduct.ShowDialog() == true)
                    {
                        try
                        {
                            MSOrderBLL msOrderBll;
                            // In single-shop mode the BLL is bound to the order's shop; otherwise
                            // it is created with no shop.
                            if (GTA.BLL.GTASetting.Current.AliShopModelValue == GTA.BLL.AliShopModelType.Single)
                            {
                                msOrderBll = MSOrderBLL.CreateInstance(this.Order.CurrentShop, null);
                            }
                            else
                            {
                                msOrderBll = MSOrderBLL.CreateInstance((GTA.Entity.OnlineShop)null, null);
                            }

                            if (msOrderBll != null)
                            {
                                foreach (GTA.API.Contract.Product p in warehouseProduct.Datas)
                                {
                                    // Each warehouse product is added with quantity 1. Missing
                                    // numeric values from the warehouse become 0.
                                    msOrderBll.AddProduct(new AliOrderProduct(this.Order.CurrentShop, this.Order, 0d, 0d, 1, string.Empty, false)
                                    {
                                        CHDeclareName = p.CHDeclareName,
                                        ENDeclareName = p.ENDeclareName,
                                        StoreCode = p.Sku,
                                        Quantity = 1,
                                        ProductImageUrl = p.ImageUrl,
                                        ProductUnitPrice = p.UnitCost.ToDouble() ?? 0,
                                        DeclaredValue = p.DeclaredValue.ToDouble() ?? 0,
                                        DeclaredWeight = p.Weight.ToDouble() ?? 0,
                                        CustomsCode = p.CustomsCode
                                    });
                                }
                            }
                        }
                        catch (OrderHadSendException ex)
                        {
                            MessageBoxHelper.ShowMessage(ex.Message);
                        }
                    }
                }
                else
                {
                    var addOrderProduct = new AddOrderProduct(this.Order, true);
                    addOrderProduct.Owner = Window.GetWindow(this);
                    addOrderProduct.ShowDialog();
                }
            }
        }

        private void UpdateOrderProduct_Click(object sender, RoutedEventArgs e)
        {
            if (this.Order.IsArchive == false)
            {
                var productItem = (sender as Hyperlink).Tag as AliOrderProduct;
                // The dialog gets a snapshot of the current products, so changes to the list while
                // it is open do not affect what it was given.
                List<AliOrderProduct> VariableProductList = this.Order.OrderProducts.ToList();
                AddOrderProduct addOrderProduct = new AddOrderProduct(this.Order, false, VariableProductList);
                addOrderProduct.Owner = Window.GetWindow(this);
                addOrderProduct.ShowDialog();
                // A null item means the dialog closed without a choice, and nothing changes.
                var item = addOrderProduct.aliProductItem;
                if (item != null)
                {
                    // The replacement keeps the quantity of the product it replaces.
                    item.Quantity = productItem.Quantity;
                    MsOrderBLL.UpdateOrderPacketAndProductInfo(this.Order, item, productItem);
                }
            }
        }

        /// <summary>
        /// 只读订单不可编辑产品
        /// </summary>
        /// <returns></returns>
        private bool CanEditProduct()
        {
            // Only orders in WaitSend may edit products. Otherwise a message is shown and false is
            // returned, including when Order is null.
            if (Order != null && Order.LocalState == AliOrderLocalState.WaitSend)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(JSON.GTA.Ali.lang.OnlyWaitSendOrderEditProductMessage);
            return false;
        }

        #region 查找产品来源图片和发品链接
        private void FindSourceInfo_Click(object sender, RoutedEventArgs e)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += findSourceWorker_DoWork;
            worker.RunWorkerCompleted += findSourceWorkerWorker_RunWorkerCompleted;

            // SetCurrentValue changes the value without replacing a binding on IsWaiting. The
            // completed handler resets it to false.
            this.SetCurrentValue(IsWaitingProperty, true);
            worker.RunWorkerAsync((sender as Hyperlink).Tag);
        }

        private void FindSource_Click(object sender, RoutedEventArgs e)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += findSourceWorker_DoWorkSimple;
            worker.RunWorkerCompleted += findSourceWorkerWorker_RunWorkerCompletedSimple;

            this.SetCurrentValue(IsWaitingProperty, true);
            worker.RunWorkerAsync((sender as Hyperlink).Tag);
        }

        private void findSourceWorkerWorker_RunWorkerCompletedSimple(object sender, RunWorkerCompletedEventArgs e)
        {
            // Handlers are detached before Dispose so the worker keeps no reference to this
            // control.
            var worker = (BackgroundWorker)sender;
            worker.DoWork -= findSourceWorker_DoWorkSimple;
            worker.RunWorkerCompleted -= findSourceWorkerWorker_RunWorkerCompletedSimple;
            worker.Dispose();

            this.SetCurrentValue(IsWaitingProperty, false);

            // Rethrowing here, on the UI thread, moves a worker failure into the dispatcher
            // instead of dropping it silently.
            if (e.Error != null)
            {
                throw e.Error;
            }
            else
            {
                // A single source with a URL is opened directly. Two or more sources are listed as
                // links, each followed by a line break. A missing or empty result shows the
                // not-found message.
                var sources = e.Result as AliProductSource[];
                if (sources != null && sources.Length > 0)
                {
                    if (sources.Length == 1)
                    {
                        if (string.IsNullOrWhiteSpace(sources[0].Uri) == false)
                        {
                            ProcessHelper.OpenUri(sources[0].Uri);
                        }
                    }
                    else
                    {
                        //调用弹窗显示多个来源链接
                        List<Inline> lines = new List<Inline>();
                        foreach (var s in sources)
                        {
                            var h = new Hyperlink(new Run(s.Title));
                            h.Tag = s.Uri;
                            if (string.IsNullOrWhiteSpace(s.Remark) == false)
                            {
                                h.ToolTip = s.Remark;
                            }
                            h.Click += OpenSource_Click;
                            lines.Add(h);
                            lines.Add(new LineBreak());
                        }
                        MessageBoxHelper.ShowDialogWindow(Lang.ProductSourceTitle, lines.ToArray(), Window.GetWindow(this), new string[] { Lang.OK }, Lang.OK);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.NotFindProductSourceMessage);
                }
            }
        }

        /// <summary>
        /// Inventory data for the SKU takes priority. The shop's local product sources are used
        /// only when no inventory product with a URL was found.
        /// </summary>
        private void findSourceWorker_DoWorkSimple(object sender, DoWorkEventArgs e)
        {
            var orderProduct = e.Argument as AliOrderProduct;
            AliProductSource[] sources = null;

            if (string.IsNullOrWhiteSpace(orderProduct.StoreCode) == false)
            {
                //如果存在对应的商库存产品执行如下逻辑
                //先检查数据库中的产品资料是否存在、如果存在则先显示数据库中的产品资料
                var p = GTA.BLL.InventoryBLL.EnsureInstance().GetProductBySkuCode(orderProduct.StoreCode);
                if (p != null && string.IsNullOrWhiteSpace(p.Url) == false)
                {
                    AliProductSource s = new AliProductSource();
                    s.Uri = p.Url;
                    s.Title = p.Name;
                    s.Remark = p.Remark;
                    sources = new AliProductSource[] { s };
                }
            }

            if (sources == null)
            {
                sources = Product.EnsureInstance(orderProduct.OwnShop, false).GetProdcutSourceForLocal(orderProduct.ProductID);
            }
            e.Result = sources;
        }

        private void findSourceWorkerWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            worker.DoWork -= findSourceWorker_DoWork;
            worker.RunWorkerCompleted -= findSourceWorkerWorker_RunWorkerCompleted;
            worker.Dispose();

            this.SetCurrentValue(IsWaitingProperty, false);

            if (e.Error != null)
            {
                throw e.Error;
            }
            else
            {
                // findSourceWorker_DoWork only passes its argument through, so every lookup below
                // runs on the UI thread after the worker completes.
                var orderProduct = e.Result as AliOrderProduct;
                AliProductSource[] sources = null, innerSources = null;
                // Both references start empty. The inventory one is filled only when the product
                // has a SKU and the inventory product has a URL; the server one is filled only
                // when ProductID is not 0.
                var refrence = new AliProductRefrence();
                var innerRefrence = new AliProductRefrence();

                if (string.IsNullOrWhiteSpace(orderProduct.StoreCode) == false)
                {
                    //如果存在对应的商库存产品执行如下逻辑
                    //先检查数据库中的产品资料是否存在、如果存在则先显示数据库中的产品资料
                    var p = GTA.BLL.InventoryBLL.EnsureInstance().GetProductBySkuCode(orderProduct.StoreCode);
                    if (p != null && string.IsNullOrWhiteSpace(p.Url) == false)
                    {
                        AliProductSource s = new AliProductSource();
                        s.Uri = p.Url;
                        s.Title = p.Name;
                        s.Remark = p.Remark;
                        innerSources = new AliProductSource[] { s };
                        innerRefrence.CostPrice = p.UnitCost;
                        // The explicit casts move the inventory declared value and weight into the
                        // reference's nullable double fields.
                        innerRefrence.DeclarePrice = (double?)p.DeclaredValue;
                        innerRefrence.DeclareWeight = (double?)p.Weight;
                        innerRefrence.Remark = p.Remark;
                        innerRefrence.TradeName = p.Name;
                        innerRefrence.TradeNameCN = p.CHDeclareName;
                        innerRefrence.UpdateTime = p.UpdatedTimeUtc;
                        // Comparing with true turns a null inventory flag into false.
                        innerRefrence.IsBattery = p.Battery == true;
                        innerRefrence.IsLiquid = p.IsLiquid == true;
                        innerRefrence.IsPureBattery = p.IsPureBattery == true;
                        innerRefrence.IsBreakable = p.IsBreakable == true;
                        innerRefrence.ContainsSpecialGoods = p.ContainsSpecialGoods == true;
                        innerRefrence.HsCode = p.CustomsCode;
                    }
                }

                try
                {
                    // A ProductID of 0 means there is nothing to query on the server. Products
                    // added from the warehouse dialog are created with 0 as the third constructor
                    // argument.
                    if (orderProduct.ProductID != 0)
                    {
                        //直接显示服务器上的资料也不会导致被完全覆盖，
                        //有些本地相同的的资料也不会被更新（此时isCoverLocal为true）
                        GetCustomInfoFromServer(orderProduct.OwnShop, orderProduct.ProductID, ref sources, ref refrence, true);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                    return;
                }

                var productCustomSource = new ProductCustomSource(new ProductCustomViewModel
                {
                    OrderProduct = orderProduct,
                    InventoryProductRefrence = innerRefrence,
                    ProductRefrence = refrence,
                    ProductSource = sources,
                    InventoryProductSource = innerSources
                });
                // Batch declare updates made in the dialog are forwarded through this control's
                // BatchUpdateProductDeclareInfos event.
                productCustomSource.BatchUpdateProductDeclareInfos += BatchUpdateProductDeclareInfo;
                productCustomSource.ShowDialog();
            }
        }

        /// <summary>
        /// Merges a product's custom data from the server into refrence and sources. With
        /// isCoverLocal true, non-empty server values replace local ones; with false, server values
        /// only fill fields that are still empty or null. Always returns true; failures surface as
        /// exceptions from the client call.
        /// </summary>
        private bool GetCustomInfoFromServer(GTA.Entity.OnlineShop shop, long productId, ref AliProductSource[] sources, ref AliProductRefrence refrence, bool isCoverLocal)
        {
            var pc = ApiClient.GetProductClient().GetCustom(shop.ShopId, productId);
            if (pc != null && pc.SourceList?.Any() == true)
            {
                // Sorting by SortIndex first means links new to the local list are appended in
                // server order.
                pc.SourceList = pc.SourceList.OrderBy(s => s.SortIndex).ToArray();
            }

            //将云端自定义产品信息合并到当前的产品库中
            if (pc != null)
            {
                if (isCoverLocal)
                {
                    if (string.IsNullOrWhiteSpace(pc.LocalRemark) == false)
                    {
                        refrence.Remark = pc.LocalRemark;
                    }
                    if (string.IsNullOrWhiteSpace(pc.TradeName) == false)
                    {
                        refrence.TradeName = pc.TradeName;
                    }
                    if (string.IsNullOrWhiteSpace(pc.TradeNameCN) == false)
                    {
                        refrence.TradeNameCN = pc.TradeNameCN;
                    }
                    if (pc.CostPrice != null)
                    {
                        refrence.CostPrice = pc.CostPrice;
                    }
                    if (pc.DeclareWeight != null)
                    {
                        refrence.DeclareWeight = pc.DeclareWeight;
                    }
                    if (pc.DeclarePrice != null)
                    {
                        refrence.DeclarePrice = pc.DeclarePrice;
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(refrence.Remark))
                    {
                        refrence.Remark = pc.LocalRemark;
                    }
                    if (string.IsNullOrWhiteSpace(refrence.TradeName))
                    {
                        refrence.TradeName = pc.TradeName;
                    }
                    if (string.IsNullOrWhiteSpace(refrence.TradeNameCN))
                    {
                        refrence.TradeNameCN = pc.TradeNameCN;
                    }
                    if (refrence.CostPrice == null)
                    {
                        refrence.CostPrice = pc.CostPrice;
                    }
                    if (refrence.DeclareWeight == null)
                    {
                        refrence.DeclareWeight = pc.DeclareWeight;
                    }
                    if (refrence.DeclarePrice == null)
                    {
                        refrence.DeclarePrice = pc.DeclarePrice;
                    }
                }
                // These flags, the HS code and the update time are taken from the server in both
                // modes, so any inventory values already in refrence are replaced, including with
                // false or null.
                refrence.IsBreakable = pc.IsBreakable;
                refrence.HsCode = pc.HsCode;
                refrence.ContainsSpecialGoods = pc.ContainsSpecialGoods;
                refrence.IsBattery = pc.IsBattery;
                refrence.IsLiquid = pc.IsLiquid;
                refrence.IsPureBattery = pc.IsPureBattery;
                refrence.UpdateTime = pc.UpdateTime;
                // An empty or missing server source list leaves sources untouched, which may still
                // be null.
                if (pc.SourceList != null && pc.SourceList.Length > 0)
                {
                    List<AliProductSource> links = new List<AliProductSource>();
                    if (sources != null)
                    {
                        links.AddRange(sources);
                    }
                    foreach (var sItem in pc.SourceList)
                    {
                        // Sources are matched by Id. A matched entry is edited in place; an
                        // unmatched server entry is appended, so local-only links are kept.
                        var curSource = links.IndexOf(tmp => tmp.Id == sItem.Id);
                        if (curSource != -1)
                        {
                            if (isCoverLocal)
                            {
                                if (string.IsNullOrWhiteSpace(sItem.Title) == false)
                                {
                                    links[curSource].Title = sItem.Title;
                                }
                                if (string.IsNullOrWhiteSpace(sItem.Uri) == false)
                                {
                                    links[curSource].Uri = sItem.Uri;
                                }
                                if (string.IsNullOrWhiteSpace(sItem.Remark) == false)
                                {
                                    links[curSource].Remark = sItem.Remark;
                                }
                                // Index always follows the server SortIndex, even when the text
                                // fields are not replaced.
                                links[curSource].Index = sItem.SortIndex;
                            }
                            else
                            {
                                if (string.IsNullOrWhiteSpace(links[curSource].Title))
                                {
                                    links[curSource].Title = sItem.Title;
                                }
                                if (string.IsNullOrWhiteSpace(links[curSource].Uri))
                                {
                                    links[curSource].Uri = sItem.Uri;
                                }
                                if (string.IsNullOrWhiteSpace(links[curSource].Remark))
                                {
                                    links[curSource].Remark = sItem.Remark;
                                }
                                links[curSource].Index = sItem.SortIndex;
                            }
                        }
                        else
                        {
                            AliProductSource newLink = new AliProductSource();
                            newLink.Id = sItem.Id;
                            newLink.Title = sItem.Title;
                            newLink.Uri = sItem.Uri;
                            newLink.Remark = sItem.Remark;
                            newLink.Index = sItem.SortIndex;
                            links.Add(newLink);
                        }
                    }
                    // The caller's array is swapped for a new one only when the server returned at
                    // least one source.
                    sources = links.ToArray();
                }
            }

            return true;
        }

        private void OpenSource_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the source Uri set when the link was built.
            ProcessHelper.OpenUri((sender as Hyperlink).Tag.ToString());
        }

        private void findSourceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var orderProduct = e.Argument as AliOrderProduct;
            e.Result = orderProduct;
        }
        #endregion

        #region 设置产品项
        /// <summary>
        /// 设置产品项
        /// </summary>
        private const string ProductGridViewConfigKey = "Ali.MsOrderProductList";

        private void ProductSetting_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new GridViewConfig(new System.Collections.ObjectModel.ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, _allProductColumns, GetProductDisplayColumns())));
            dialog.Owner = Window.GetWindow(this);
            if (dialog.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(ProductGridViewConfigKey, dialog.DisplayColumns);
                UpdateProductVeiwColumns();
            }
        }

        private void UpdateProductVeiwColumns()
        {
            // Columns are moved between the full list and the grid by reference, so clearing first
            // keeps any column from being added twice.
            productGridView.Columns.Clear();
            foreach (var column in GetProductDisplayColumns())
            {
                productGridView.Columns.Add(column);
            }
        }

        /// <summary>
        /// Saved configs are applied in their saved order, with their width and, if enabled, their
        /// filter range. Names that no longer match a column are skipped.
        /// </summary>
        private List<MultiFonctionGridViewColumn> GetProductDisplayColumns()
        {
            var result = new List<MultiFonctionGridViewColumn>();
            var configs = GridViewColumnConfig.Read(ProductGridViewConfigKey);
            if (configs != null && configs.Length > 0)
            {
                foreach (var config in configs)
                {
                    var mcolumn = this.FindName(config.Name) as MultiFonctionGridViewColumn;
                    if (mcolumn != null)
                    {
                        mcolumn.Width = config.Width;
                        if (config.IsFilterRange)
                        {
                            mcolumn.FilterRange = config.FilterRange;
                        }
                        result.Add(mcolumn);
                    }
                }
            }
            // With no usable config, all columns are shown except the three package size columns.
            if (result.Count == 0)
            {
                result.AddRange(_allProductColumns);
                result.Remove(PackageLengthColumn);
                result.Remove(PackageWidthColumn);
                result.Remove(PackageHeightColumn);
            }
            return result;
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// Each copy action below does nothing when no row is selected. The copied values are
        /// joined with newlines, one per selected row.
        /// </summary>
        public bool IsSelected { get { return orderProductList.SelectedItems.Count > 0; } }

        /// <summary>
        /// 复制标题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Copy_Title(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> refid = new List<string>();
                foreach (AliOrderProduct item in orderProductList.GetSelectedItems<AliOrderProduct>())
                {
                    refid.Add(item.ProductName);
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, refid));
            }
        }

        /// <summary>
        /// 复制备注
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Copy_Remark(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> refid = new List<string>();
                foreach (AliOrderProduct item in orderProductList.GetSelectedItems<AliOrderProduct>())
                {
                    refid.Add(item.Remark);
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, refid));
            }
        }

        /// <summary>
        /// 复制产品属性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Copy_Attribute(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> refid = new List<string>();
                foreach (AliOrderProduct item in orderProductList.GetSelectedItems<AliOrderProduct>())
                {
                    // Each attribute becomes its own line as "name:value". Products with no parsed
                    // attributes add nothing.
                    if (item.AnalyzeSku != null)
                    {
                        for (int i = 0; i < item.AnalyzeSku.Length; i++)
                        {
                            string sku = item.AnalyzeSku[i].PName + ":" + item.AnalyzeSku[i].PValue;
                            refid.Add(sku);
                        }
                    }
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, refid));
            }
        }

        /// <summary>
        /// 复制产品ID
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Copy_ProductID(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<long> refid = new List<long>();
                foreach (AliOrderProduct item in orderProductList.GetSelectedItems<AliOrderProduct>())
                {
                    refid.Add(item.ProductID);
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, refid));
            }
        }

        /// <summary>
        /// 复制SKU
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Copy_SKU(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<string> refid = new List<string>();
                foreach (AliOrderProduct item in orderProductList.GetSelectedItems<AliOrderProduct>())
                {
                    refid.Add(item.StoreCode);
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, refid));
            }
        }
        #endregion

        private void OpenUri_Click(object sender, RoutedEventArgs e)
        {
            string ProductID = (sender as Hyperlink).Tag.ToString();
            // The product ID from the Hyperlink Tag is placed into the AliExpress item URL.
            JSON.GTA.Utilities.WebUtility.OpenUrl($@"http://www.aliexpress.com/item/aa/{ProductID}.html");
        }

        private void Copy__ProductID(object sender, RoutedEventArgs e)
        {
            //复制产品ID
            JSON.GTA.Utilities.ClipboardUtility.SetText((sender as ImageButton).Tag.ToString());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        /// <summary>
        /// On hover, a left-button press is simulated on the popup control so the preview opens
        /// without a click.
        /// </summary>
        private void ProductItem_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            (sender as PopupContentControl).SelectPreviewMouseDown(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice));
        }

        /// <summary>
        /// 遍历 可以获取同类控件的集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            // This is a depth-first walk. The name filter applies only at the top level, because
            // every recursive call passes an empty name and so matches all elements of type T.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    if (((T)child).Name == name || string.IsNullOrEmpty(name))
                    {
                        childList.Add((T)child);
                    }
                }
                childList.AddRange(GetChildObjects<T>(child, ""));
            }
            return childList;
        }

        /// <summary>
        /// 鼠标离开弹出框 关闭弹出框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PopupContentControl_MouseLeave(object sender, MouseEventArgs e)
        {

            PopupContentControl pop = sender as PopupContentControl;
            List<Popup> popList = GetChildObjects<Popup>(pop, "");
            // Only the first Popup found in the hovered control is closed.
            if (popList.IsEmptyAndGreaterThanZero())
            {
                popList.FirstOrDefault().IsOpen = false;
            }
        }
        /// <summary>
        /// 复制订单ID
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Copy_OrderID(object sender, RoutedEventArgs e)
        {
            if (IsSelected)
            {
                List<long> refid = new List<long>();
                foreach (AliOrderProduct item in orderProductList.GetSelectedItems<AliOrderProduct>())
                {
                    refid.Add(item.OrderID);
                }
                JSON.GTA.Utilities.ClipboardUtility.SetText(String.Join(Environment.NewLine, refid));
            }
        }

        private void Copy_Clicknew(object sender, MouseButtonEventArgs e)
        {
            JSON.GTA.Utilities.ClipboardUtility.SetText((sender as TextBlock).Tag.ToString());
            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("复制成功");
        }
    }
}
