using JSON.GTA.Ali.BatchEdit;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using Microsoft.Win32;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ali.Model;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ProductsManage.xaml 的交互逻辑
    /// </summary>
    public partial class ProductsManage : Page
    {
        private string directory = string.Empty;
        private string exlPath = string.Empty;
        private string configPath = string.Empty;
        private string _fileName = string.Empty;
        private List<int> daochu = new List<int> { 21, 22, 23, 24, 25, 26, 27, 28, 29, 30 };
        private ProductImport ProductImport;
        private ExcelTemplateInfo execlTemplate;
        private TemplateInfo _template;
        private SelectExportColumns dialog;
        private XSSFWorkbook workbook;

        public ProductsManage(OnlineShop currentShop)
        {
            InitializeComponent();

            // In the designer the constructor stops after InitializeComponent. _shop, _viewModel
            // and the DataContext stay unset there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            _shop = currentShop;

            // The view model gets the list's selection delegates, so it reads and replaces the
            // selection through productList instead of keeping its own copy.
            _viewModel = new ProductsManageViewModel(this, currentShop, productList.GetSelectedItems, productList.CheckIsSelected, productList.ReplaceSelectedItems, false);
            _viewModel.ConfirmSelectionItems = ConfirmSelectionItems;
            _viewModel.Refresh += _viewModel_Refresh;
            _viewModel.SelectedCategoryChanged += _viewModel_SelectedCategoryChanged;
            // The same handler is registered with both the view model and ProductBLL. A category
            // change raised by both sources runs SelectSearchTreeChanged twice.
            _viewModel.ProductBLL.SelectedCategoryChanged += _viewModel_SelectedCategoryChanged;
            this.DataContext = _viewModel;
            GetExcelTemplate();
            rightButtonList.AddKeyList();
            leftButtonList.AddKeyList();
            // KeyHookBLL.Current is a shared source, and this page subscribes without ever
            // unsubscribing in the code shown. The handler filters out events meant for other
            // tabs.
            KeyHookBLL.Current.KeyHookSpecialEvent += Current_KeyHookSpecialEvent;
            cbxPageSize.ItemsSource = new int[] { 10, 50, 100, 200, 500, 1000 };


            ProductImport = new ProductImport(currentShop);

        }
        private ProductsManageViewModel _viewModel;
        private readonly OnlineShop _shop;
        /// <summary>
        /// 选中数据源后的处理
        /// </summary>
        private void _viewModel_SelectedCategoryChanged(object sender, EventArgs e)
        {
            SelectSearchTreeChanged();
        }
        private void SelectSearchTreeChanged()
        {
            // Event handlers may fire on a worker thread. Off the UI thread the method re-enters
            // itself through Dispatcher.Invoke, so every control change below runs on the UI
            // thread and the caller waits until it finishes.
            if (Application.Current.IsUIThread())
            {
                txtTimer.Visibility = Visibility.Collapsed;
                // With no search item selected, nothing changes, not even the final RefreshItems
                // call. Only txtTimer has already been collapsed at this point.
                if (_viewModel.SelectedSearchItem != null)
                {
                    // Tag is converted with ToString without a null check. A selected item with a
                    // null Tag throws here.
                    if (_viewModel.SelectedSearchItem.Tag.ToString() == "新增")
                    {
                        OfflineSeparator.Visibility = Visibility.Visible;
                        TimerTaskSeparator.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        OfflineSeparator.Visibility = Visibility.Collapsed;
                        TimerTaskSeparator.Visibility = Visibility.Collapsed;
                    }
                    // The timer-push item switches the page to the scheduled task view. The
                    // product list, search panel, detail control and right toolbar are hidden, and
                    // gridOfflinePro is shown.
                    if (_viewModel.SelectedSearchItem.Tag.ToString() == Lang.TimerPush)
                    {
                        txtTimer.Visibility = Visibility.Visible;
                        // Failed and cancelled task lists get a different notice from the other
                        // timer categories.
                        if (_viewModel.ProductBLL.SelectCategory == OfflineCategory.Failure || _viewModel.ProductBLL.SelectCategory == OfflineCategory.Cancel)
                        {
                            txtTimer.Text = "定时任务失败和取消列表只保留15天的数据，任务失败从失败时间开始算，取消从取消时间开始算";
                        }
                        else
                        {
                            txtTimer.Text = "注：定时发布会在指定时间加入到排队发布中，排队发布可能需要等候";
                        }
                        searchPanel.Visibility = Visibility.Collapsed;
                        txtCount.Visibility = Visibility.Collapsed;
                        productlistBroder.Visibility = Visibility.Collapsed;
                        gridSplitter.Visibility = Visibility.Collapsed;
                        productControl.Visibility = Visibility.Collapsed;
                        rightButtonList.Visibility = Visibility.Collapsed;
                        gridOfflinePro.Visibility = Visibility.Visible;
                        // In the task view, a left toolbar button is enabled only if its Tag
                        // matches the selected search item and its comma-separated
                        // CommandParameter includes the current category name. For example, a
                        // CommandParameter of "Failure,Cancel" enables the button only while
                        // SelectCategory is Failure or Cancel. Every other button is disabled.
                        foreach (var item in leftButtonList.Tools)
                        {
                            if (item.Tag != null && item.Tag.ToString() == _viewModel.SelectedSearchItem.Tag.ToString())
                            {
                                // CommandParameter must be set on any button whose Tag matches. A
                                // null value throws here.
                                if (item.CommandParameter.ToString().Split(new char[] { ',' }).Contains(_viewModel.ProductBLL.SelectCategory.ToString()))
                                {
                                    item.IsEnabled = true;
                                }
                                else
                                {
                                    item.IsEnabled = false;
                                }
                            }
                            else
                            {
                                item.IsEnabled = false;
                            }

                        }
                        // The task grid is reloaded after the buttons are set, so it follows the
                        // newly selected category.
                        _viewModel.ProductBLL.RefreshData();
                    }
                    else
                    {
                        txtTimer.Visibility = Visibility.Collapsed;
                        searchPanel.Visibility = Visibility.Visible;
                        txtCount.Visibility = Visibility.Visible;
                        productlistBroder.Visibility = Visibility.Visible;
                        gridSplitter.Visibility = Visibility.Visible;
                        productControl.Visibility = Visibility.Visible;
                        gridOfflinePro.Visibility = Visibility.Collapsed;
                        rightButtonList.Visibility = Visibility.Visible;
                        // In the normal product view, buttons with a null Tag are always enabled.
                        // Of the tagged buttons, only the "发布选中" group stays enabled, and every
                        // other tagged button is disabled.
                        foreach (var item in leftButtonList.Tools)
                        {
                            if (item.Tag != null)
                            {
                                if (item.Tag.ToString() == "发布选中")
                                {
                                    item.IsEnabled = true;
                                    // The ToolButton children are copied into a list first. Items
                                    // may also hold entries that are not ToolButtons, and the cast
                                    // skips them.
                                    var list = new List<ToolButton>();
                                    foreach (var t in item.Items)
                                    {
                                        var tool = t as ToolButton;
                                        if (tool != null)
                                        {
                                            list.Add(tool);
                                        }
                                    }
                                    // Inside the publish group, a tagged child is shown only when
                                    // its Tag equals the selected search item's Tag. Untagged
                                    // children are enabled and keep whatever visibility they had.
                                    foreach (var t in list)
                                    {
                                        if (t.Tag != null)
                                        {
                                            if (t.Tag.ToString() == _viewModel.SelectedSearchItem.Tag.ToString())
                                            {
                                                t.Visibility = Visibility.Visible;
                                            }
                                            else
                                            {
                                                t.Visibility = Visibility.Collapsed;
                                            }
                                        }
                                        else
                                        {
                                            t.IsEnabled = true;
                                        }

                                    }
                                }
                                else
                                {
                                    item.IsEnabled = false;
                                }
                            }
                            else
                            {
                                item.IsEnabled = true;
                            }
                        }
                    }
                    // The toolbar is rebuilt after its IsEnabled and Visibility changes, so the
                    // changes take effect in both branches.
                    leftButtonList.RefreshItems(false);
                }
            }
            else
            {
                // Invoke is synchronous. The raising thread blocks until the UI thread has run the
                // whole method once.
                Application.Current.Dispatcher.Invoke(new Action(SelectSearchTreeChanged));
            }
        }

        private void Current_KeyHookSpecialEvent(GTAKeyHookNode sender, KeyEventArgs e)
        {
            // Key hook events are shared across tabs. Only events for the product management tab
            // are handled.
            if (sender.GTATab != GTAWindowTab.Product)
            {
                return;
            }

            // Customize marks pass only their Value to OnMark. Every other mark type passes the
            // whole MarkItem.
            var item = sender.Sender as MarkItem;
            if (item != null)
            {
                if (item.Type == MarkItemType.Customize)
                {
                    OnMark(item.Value);
                }
                else
                {
                    OnMark(item);
                }
            }
        }

        private void _viewModel_Refresh(object sender, EventArgs e)
        {
            productList.Refresh();
        }

        /// <summary>
        /// Shows a modal filter window. The window's selection replaces products through the ref
        /// parameter even when the user cancels, and the return value is true only when the dialog
        /// result is true.
        /// </summary>
        private bool ConfirmSelectionItems(string operateType, ref System.Collections.IEnumerable products, bool isMulti = true, params Option[] options)
        {
            ConfirmCollectionWindow window = new ConfirmCollectionWindow();
            window.Owner = System.Windows.Window.GetWindow(this);
            window.SetView(this.FindResource("FilterView") as ViewBase);
            window.Title = string.Format(lang.FilterProductWindowTitleFormat, operateType);
            window.SetMessage(string.Format(lang.FilterProductWindowMessageFormat, operateType));

            // A null or empty options array clears the options area instead of showing an empty
            // option set.
            if (options != null && options.Length > 0)
            {
                window.SetOptions(new OptionCollection(options, isMulti));
            }
            else
            {
                window.SetOptions(null);
            }

            window.SetCollectionSource(products);
            bool? dialogResult = window.ShowDialog();
            products = window.GetSelectedItems();

            return dialogResult == true;
        }

        private void Added_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AddProduct);
            Added();
        }

        private void Added()
        {
            EditProduct product = new EditProduct(_viewModel.CurrentShop, true, 0);
            product.SelectOnlineBankImage += product_SelectOnlineBankImage;
            product.Show();
            product.Activate();
        }

        private void productList_SelectedLocalIdChanged(object sender, EventArgs e)
        {
            productControl.LocalId = productList.SelectedLocalId;
        }

        /// <summary>
        /// If the list row for the product shown in the detail control has a different UpdateTime
        /// from the loaded value, the control is flagged as updated and given the newer time.
        /// </summary>
        public void prductsss(object sender, EventArgs e)
        {
            var productItem = _viewModel.ProductBLL.SummaryProducts.FirstOrDefault(o => o.ID == productControl.LocalId);
            if (productItem != null)
            {
                var vm = productControl.Content as ProductViewModel;
                if (vm != null && vm.Value != null && vm.Value.UpdateTime != productItem.UpdateTime)
                {
                    productControl.IsUpdate = true;
                    productControl.UpdateTime = productItem.UpdateTime;
                }
            }

        }

        public void product_SelectOnlineBankImage(object sender, SelectImageEventArgs e)
        {
            var product = sender as ProductViewModel;
            string[] images;
            // Cancel is set when image selection fails. The delegate reads product.Value lazily
            // and returns null when no product value is loaded.
            e.Cancel = !ImageManage.NewSelectOnlineImages(() => { return product.Value == null ? null : product.Value.GetImages(); }, e.CurrentShop, out images);
            e.Images = images;
        }

        private void productList_ItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var ctrl = (sender as Control);
            // Only rows whose DataContext is an AliProductItem open the editor. Other
            // double-clicks stay unhandled.
            if (ctrl.DataContext is AliProductItem)
            {
                var item = ctrl.DataContext as AliProductItem;
                EditProduct product = new EditProduct(_viewModel.CurrentShop, false, item.ID);
                product.SelectOnlineBankImage += product_SelectOnlineBankImage;
                product.Show();
                e.Handled = true;
            }
        }

        private void DownloadSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadProductByDateRange);
            DownloadSelect();
        }

        private void DownloadSelect()
        {
            if (productList.CheckIsSelected())
            {
                if (MessageBoxHelper.Confirm(lang.ConfirmDownloadSelectMessage))
                {
                    _viewModel.DownloadSelect(productList.GetSelectedItems());
                }
            }
        }
        private void DownloadByProductIds_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.DownloadProductByProductId);
            DwonLoadByProductIds();
        }
        private void DwonLoadByProductIds()
        {
            string inputValues = string.Empty;
            if (InputDialog.ShowInputDialog("请输入您要同步的产品Id(多个使用逗号或者换行分割)", true, ref inputValues))
            {
                // IDs may be separated by commas or line breaks. Empty pieces are dropped, and
                // pieces that are not numbers or are at or below zero are skipped silently. For
                // example, "12,abc\n-3,,45" yields 12 and 45.
                string[] productIds = inputValues.Split(new char[] { '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);

                List<long> ids = new List<long>();
                long aliProductId;
                foreach (var item in productIds)
                {
                    if (long.TryParse(item, out aliProductId) && aliProductId > 0)
                    {
                        ids.Add(aliProductId);
                    }
                }
                // The sync starts only if at least one valid ID is left. Otherwise the user is
                // told the input is wrong.
                if (ids.Count > 0)
                {
                    _viewModel.DownloadByProductIds(ids.ToArray());
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请输入正确的产品Id");
                }
            }
        }

        private void RefreshGroup_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.SyncProductGroup);
            // The button is disabled until the background group sync finishes, so the sync cannot
            // be started again while it runs. It is enabled again whether the sync succeeds or
            // fails.
            var temp = (Button)sender;
            temp.IsEnabled = false;
            ThreadProxy.Execute(() =>
            {
                _viewModel.GroupBLL.LoadDatas(true);
            }, result =>
            {

                temp.IsEnabled = true;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }, null);


        }

        private void productList_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = _viewModel.Filter(e.Item);
        }

        private void UploadSelectByCustom_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchSynchronizedCustomized);
            _viewModel.UploadSelectByCustom();
        }

        private void RetrieveProduct_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.SyncProduct);
            RetrieveProduct();
        }

        private void RetrieveProduct()
        {
            if (productList.CheckIsSelected())
            {
                _viewModel.RetrieveProduct(productList.GetSelectedItems());
            }
        }
        private void RetrieveProductAttribute_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.SyncProductAttribute);
            RetrieveProductAttribute();
        }

        private void RetrieveProductAttribute()
        {
            if (productList.CheckIsSelected())
            {
                _viewModel.RetrieveProductAttribute(productList.GetSelectedItems());
            }
        }

        public void setUpdatePro()
        {
            // The list selection is set from the view model only when exactly one item is
            // selected.
            if (_viewModel.GetSelectedItems().Length == 1)
            {
                productList.SelectedItems = _viewModel.GetSelectedItems();
            }
        }
        private void RetrieveProductImages_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.SyncProductImg);
            RetrieveProductImages();
        }

        private void RetrieveProductImages()
        {
            if (productList.CheckIsSelected())
            {
                _viewModel.RetrieveProductImages(productList.GetSelectedItems());
            }
        }

        private void DownloadSelectByCustom_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchDownloadCustomized);
            _viewModel.DownloadSelectByCustom();
        }

        private void BatchEditSelectByCustom_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchEditCustomized);
            BatchEditSelectByCustom();
        }

        private void BatchEditSelectByCustom()
        {
            if (productList.CheckIsSelected())
            {
                ProductCustomInfo window = new ProductCustomInfo(productList.GetSelectedItems(), _viewModel.CurrentShop);
                window.Show();
            }
        }

        private void PublishForField_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.PublishJalbeLixectField);
            PublishForField();
        }

        private void PublishForField()
        {
            if (productList.CheckIsSelected())
            {
                // Opening the window needs at least one selected product that has an online
                // ProductId. Unpublished items among the selection are still passed to the window.
                var item = productList.GetSelectedItems().FirstOrDefault(p => p.ProductId > 0);
                if (item != null)
                {
                    var products = _viewModel.ProductBLL.GetProductListByLocalId(productList.GetSelectedItems().Select(p => p.ID).ToArray());
                    Window window = new PublishProductForField(_viewModel.ProductBLL, products);
                    window.Owner = System.Windows.Window.GetWindow(this);
                    window.Show();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("未发布产品不支持选择发布功能！");
                }
            }
        }

        private void BatchEdit_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchEdit);
            BatchEdit(null);
        }

        private void BatchEdit(string selectOperation)
        {
            if (_viewModel.CheckIsSelected())
            {
                try
                {
                    BatchEditHelper editManage = new BatchEditHelper();
                    editManage.Run(_viewModel.CurrentShop, Window.GetWindow(this), _viewModel.GetSelectedItems(), selectOnlineImage, selectOperation);

                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        private string selectOnlineImage()
        {
            string[] image;
            if (ImageManage.SelectOnlineImages(_viewModel.CurrentShop, out image))
            {
                // Only the first chosen image is returned. Null is returned when the selection is
                // cancelled.
                return image[0];
            }

            return null;
        }

        private void BatchSkuStock_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BatchProductInventory);
            BatchSkuStock();
        }

        private void BatchSkuStock()
        {
            long[] list = null;
            Templat templat = null;
            // The template dialog always opens when nothing is selected. When items are selected,
            // it opens only for the condition checked below. Closing the dialog without confirming
            // ends the whole operation.
            if (_viewModel.GetSelectedItems().IsEmptyAndGreaterThanZero())
            {
                // Selected items without a ProductId are dropped from the stock list.
                list = _viewModel.GetSelectedItems().Where(o => o.ProductId != null).Select(p => p.ProductId.Value).ToArray();
                if (!list.IsEmptyAndGreaterThanZero())
                {
                    InventoryTemplate template = new InventoryTemplate(_shop);
                    if (template.ShowDialog() == true)
                    {
                        templat = template.Templats;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else
            {
                InventoryTemplate template = new InventoryTemplate(_shop);
                if (template.ShowDialog() == true)
                {
                    templat = template.Templats;
                }
                else
                {
                    return;
                }

            }
            BatchSkuStock window = null;
            // An existing stock window for the current shop is reused. A window that belongs to a
            // different shop is not reused, and window is reset to null for it.
            foreach (var o in Application.Current.Windows)
            {
                if (o is BatchSkuStock)
                {
                    window = (BatchSkuStock)o;
                    if (window.OwnerShop == _viewModel.CurrentShop)
                    {
                        break;
                    }
                    window = null;
                }
            }
            if (window == null)
            {
                // Only associated shops of type AlibabaInternational are passed in.
                window = new BatchSkuStock(_viewModel.CurrentShop, AppContext.AssociatedShops.Where(s => s.ShopType == ShopType.AlibabaInternational)?.ToArray(), list, templat);
            }
            window.Show();
            window.Activate();
        }

        private void AdditionalPeriod_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AddReleaseCycle);
            _viewModel.EnlargeProdcutRenewExpire();
        }

        private void Search()
        {
            // Selection events can fire during InitializeComponent, before the view model exists.
            // IsInitialized stops a search from running that early.
            if (this.IsInitialized)
            {
                // Index 1 of cmbSearchType means exact matching.
                bool isExact = cmbSearchType.SelectedIndex == 1;

                _viewModel.Search(searchText.Text, searchMode.SelectedIndex, isExact);
            }
        }

        private void cmbSearchType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Search();
        }

        private void searchText_KeyUp(object sender, KeyEventArgs e)
        {
            // Clearing the text searches again at once when a search is active, so the list goes
            // back to unfiltered without pressing Enter.
            if (e.Key == Key.Enter || (searchText.Text == "" && _viewModel.HasSearch))
            {
                Search();
            }
        }

        private void searchMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsInitialized)
            {
                FunctionRecord.Current.Record(GtaFunctions.SearchConditionClick);
                var content = (searchMode.SelectedItem as ComboBoxItem).Content.ToString();
                searchText.ToolTip = string.Format("请输入{0},多个{0}请用逗号分隔", content);
                // Changing the search field searches again only when there is text to search for.
                if (!string.IsNullOrWhiteSpace(searchText.Text))
                {
                    Search();
                }
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ClickSearchInProductManagement);
            Search();
        }

        /// <summary>
        /// 发布
        /// </summary>
        private void Publish_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ReleaseProduction);
            var name = ((ToolButton)sender).KeyName;

            // The button's KeyName decides whether this is a multi-language publish.
            Publish(name == "PublishMore_Click");
        }

        /// <summary>
        /// 发布
        /// </summary>
        private void Publish(bool isMultilin)
        {
            if (_viewModel.CheckIsSelected())
            {
                // Publishing stops before the confirm dialog when VerifyImageBank returns true.
                if (_viewModel.ProductBLL.VerifyImageBank())
                {
                    MessageBoxHelper.ShowMessage("图片银行空间容量小于1M,请清理图片银行空间后发布产品!");
                    return;
                }
                var items = _viewModel.GetSelectedItems();
                ConfirmPublishProduct window = new ConfirmPublishProduct(items.Length, isMultilin);
                window.Owner = System.Windows.Window.GetWindow(this);

                if (window.ShowDialog() == true)
                {
                    // The loading flag is set before the background check starts. The callback
                    // always clears it, whether the check succeeds or fails.
                    _viewModel.ProductBLL.IsLoadingData = true;
                    // The Setting is cast with as and used without a null check. A shop whose
                    // Setting is not an AliShopSetting throws here.
                    if ((_viewModel.CurrentShop.Setting as AliShopSetting).SelectTortActionType == TortActionType.NoCheck)
                    {
                        _viewModel.ProductBLL.WaitMessage = "正在准备要发布的数据，请稍后...";
                    }
                    else
                    {
                        _viewModel.ProductBLL.WaitMessage = "正在检测违禁词，请稍后...";
                    }
                    ThreadProxy.Execute(() =>
                    {
                        return this._viewModel.CheckProhibited(items, isMultilin);
                    }, result =>
                    {
                        this._viewModel.ProductBLL.IsLoadingData = false;
                        this._viewModel.ProductBLL.WaitMessage = string.Empty;
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        }
                        else
                        {
                            var finishedUploadProducts = result.Result as AliProduct[];
                            // A null or empty result means no product passed the check. The
                            // confirmed window is then not passed on.
                            if (finishedUploadProducts == null || !finishedUploadProducts.Any())
                            {
                                MessageBoxHelper.ShowMessage("发布任务结束，请在失败原因中查看产品发布失败原因");
                                return;
                            }

                            publishPro(isMultilin, items, window, finishedUploadProducts);


                        }
                    }, null);
                }
            }


        }
    }
}
