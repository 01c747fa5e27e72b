/*
 * Code-behind for the product management page of one online shop. The constructor builds a view
 * model and an import helper from that shop, binds the view model as DataContext and starts
 * product initialization in the background through ThreadProxy. When that finishes, the page can
 * prompt for a first product download. The list view is filtered by the view model's selected
 * search item and the search box text. Search, reset and the view model's
 * SelectedSearchItemChanged event all re-run that filter. Toolbar handlers record usage, apply
 * verification or selection checks, then open dialogs or hand the selected products to the view
 * model, ThreadProxy or TaskEngine.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using CaptureDelegate = JSON.GTA.CaptureData.CaptureDelegate;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Watermark;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BatchEdit;
using JSON.GTA.Wish.CustomControls;
using JSON.GTA.Wish.ViewModels;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BLL;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 产品管理
    /// </summary>
    public partial class ProductManage : Page
    {
        /// <summary>
        /// Created once in the constructor and shared with XAML as DataContext; it supplies the
        /// product data, search items and the operations the handlers call.
        /// </summary>
        private ProductManageViewModel _viewModel;
        /// <summary>
        /// Built from the constructor's shop. ImportProduct_Click passes its ImportProduct method
        /// to MutualShop, and ImportDelegate uses CaptureImport for direct imports.
        /// </summary>
        private ProductImport ProductImport;
        /// <summary>
        /// Set only at the end of an error-free initialization callback, so the automatic download
        /// prompt is offered at most once per page.
        /// </summary>
        private bool _isInitialize;
        /// <summary>
        /// The shop this page was opened for, passed on to the import and capture windows.
        /// </summary>
        private OnlineShop _currentShop;
        public ProductManage(OnlineShop currentShop)
        {
            InitializeComponent();
            _currentShop = currentShop;
            ProductImport = new ProductImport(currentShop);
            _viewModel = new ProductManageViewModel(currentShop);
            this.DataContext = _viewModel;

            // Subscribed before initialization starts, so a change of search item refreshes the
            // list through RefreshProductListView.
            _viewModel.SelectedSearchItemChanged += RefreshProductListView;
            // ProductInitialize runs off the UI thread and the constructor returns at once;
            // ProductInitializeCallback receives the outcome.
            ThreadProxy.Execute(_viewModel.ProductInitialize, ProductInitializeCallback);
        }


        #region 初始化

        /// <summary>
        /// 初始化回调方法
        /// </summary>
        /// <param name="result">执行结果</param>
        private void ProductInitializeCallback(ThreadProxyCallbackResult result)
        {
            // On failure the error is shown and _isInitialize stays false.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // The prompt appears only on the first completion, when no products are loaded and at
            // least one shop is enabled. For example, 0 products and 2 enabled shops shows the
            // dialog, while 5 loaded products skips it.
            if (!_isInitialize && _viewModel.ProBLL.Datas.Count <= 0 && _viewModel.SBLL.EnableShop.Count > 0)
            {
                DownloadProduct win = new DownloadProduct();
                // The owner is set so the dialog is modal to the window that hosts this page.
                win.Owner = Window.GetWindow(this);
                bool? dialogResult = win.ShowDialog();
                // ShowDialog returns a nullable bool. Only an explicit true starts the download;
                // false or null leaves the list as it is.
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    _viewModel.DownloadProduct(win.Shops, win.IsReplace, win.StartDateTime);
                }
            }
            _isInitialize = true;
        }


        #endregion

        /// <summary>
        /// 刷新产品列表
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void RefreshProductListView(object sender, EventArgs e)
        {
            // Refresh re-evaluates proList_Filter for every item in the list.
            proList.OwnerListView.Refresh();
        }

        /// <summary>
        /// 产品列表筛选事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void proList_Filter(object sender, FilterEventArgs e)
        {
            // Items that are null or not WishProduct skip this check and keep the default Accepted
            // value. When SelectedSearchItem is null, products are not filtered either.
            if (e.Item != null && e.Item is WishProduct)  //筛选ListBoxItem控件的DataContext值类型为产品
            {
                try
                {
                    if (_viewModel.SelectedSearchItem != null)
                    {
                        // The selected search item decides visibility from the product, the
                        // current search box text and the full SearchItems collection.
                        e.Accepted = _viewModel.SelectedSearchItem.Filter(e.Item as WishProduct, txtSearch.Text, _viewModel.SearchItems);
                    }
                }
                catch (Exception)
                {
                    // A failing filter leaves Accepted unchanged, so the item keeps its current
                    // visibility instead of the exception escaping the refresh.
                    return;
                }
            }
        }
        /// <summary>
        /// 获取选择的产品
        /// </summary>
        private WishProduct[] GetSelectedProducts()
        {
            // Cast throws if any selected item is not a WishProduct. An empty selection gives an
            // empty array.
            return proList.OwnerListView.SelectedItems.Cast<WishProduct>().ToArray();
        }
        /// <summary>
        /// 检测产品是否选择是否为空
        /// </summary>
        private bool CheckSelectProducts()
        {
            // Shows the "not selected" message and returns false when nothing is selected, so
            // callers can simply stop.
            if (proList.OwnerListView.SelectedItems.Count > 0)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(lang.NotSelectedToProduct);
            return false;
        }

        /// <summary>
        /// Opens the same download dialog as the first-load prompt, but without an owner and
        /// whether or not products already exist.
        /// </summary>
        private void DownloadProducts(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageDownloadProducts);
            DownloadProduct win = new DownloadProduct();
            bool? dialogResult = win.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                _viewModel.DownloadProduct(win.Shops, win.IsReplace, win.StartDateTime);
            }
        }
        private void DownloadSelectProducts(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageDownloadSelectProducts);
            // The selection is read on the UI thread before the background call. There is no
            // selection check here, so an empty array may be passed.
            ThreadProxy.Execute(_viewModel.DownloadSelectProducts, GetSelectedProducts(), DefaultCallback);
        }

        /// <summary>
        /// Reports only failures; a successful background operation shows nothing.
        /// </summary>
        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void ProductAdd_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageAddProducts);
            Window win = new AddProduct();
            win.Owner = Window.GetWindow(this);
            // Show is non-modal, so the handler returns while the add window stays open.
            win.Show();
        }

        private void DeleteSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageDeleteProducts);
            if (CheckSelectProducts())
            {
                // Deletion runs in the background only after the selection check passes.
                ThreadProxy.Execute(_viewModel.DeleteSelectProducts, GetSelectedProducts(), DefaultCallback);
            }
        }

        private void BatchModify_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageBatchModify);
            // Order: the view model's verification, then the selection check. Any exception while
            // building or showing the window is reported instead of thrown.
            if (_viewModel.GetVerify())
            {
                try
                {
                    if (CheckSelectProducts())
                    {
                        // The title uses AppContext.CurrentShop's nickname and a second call to
                        // GetSelectedProducts for the count; three selected products puts 3 in the
                        // title.
                        var view = new BatchModifyWindow(AppContext.CurrentShop, GetSelectedProducts())
                        {
                            Title = string.Format(lang.WindowTitleFormat, AppContext.CurrentShop.Nickname, GetSelectedProducts().Length)
                        };
                        view.ShowDialog();
                    }
                }
                catch (Exception ex)
                {

                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Text = string.Empty;
            // Every selected filter item of each MultiFonctionGridViewColumn is cleared, so after
            // the refresh only the filter itself still runs, with an empty search text.
            foreach (GridViewColumn item in proList.ProductGridView.Columns)
            {
                MultiFonctionGridViewColumn column = item as MultiFonctionGridViewColumn;
                if (column != null && column.FilterItems != null)
                {
                    foreach (var items in column.FilterItems)
                    {
                        if (items.IsSelected)
                            items.IsSelected = false;
                    }
                }
            }
            RefreshProductListView(this, new EventArgs());
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            RefreshProductListView(this, new EventArgs());
        }

        private void txtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            RefreshProductListView(this, new EventArgs());
        }

        /// <summary>
        /// Only Enter refreshes the list; other keys just edit the search text.
        /// </summary>
        private void txtSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                RefreshProductListView(this, new EventArgs());
            }
        }

        private void ImportProduct_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageImportProduct);
            if (_viewModel.GetVerify())
            {
                // MutualShop receives ProductImport.ImportProduct as the action it runs for the
                // chosen shop.
                BaseWindow win = new PMS.View.MutualShop(_currentShop, ProductImport.ImportProduct);
                win.ShowDialog();
            }
        }

        private void CommonAttriSet_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageCommonAttriSet);
            BaseWindow win = new CommonPropertyManage();
            win.ShowDialog();
        }

        private bool confirmEvent(string eventName)
        {
            // Builds a yes/no question around the given operation name and returns the user's
            // choice.
            return MessageBoxHelper.ConfirmYesNo("是否执行" + eventName + "操作?");
        }

        private void PublishedBatch_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageBatchPublished);
            // Order: confirmation, then verification, then the selection check; declining any of
            // these stops the handler.
            if (confirmEvent("批量刊登"))
            {
                if (_viewModel.GetVerify())
                {
                    if (CheckSelectProducts())
                    {
                        var prds = GetSelectedProducts();
                        WishShop[] shops = null;
                        // Shops are asked for only when at least one selected product has no Shop.
                        // If that dialog is not confirmed, shops stays null.
                        if (prds.Select(p => p.Shop == null).Contains(true))//判断要刊登的产品是否指定店铺
                        {
                            var win = new SelectShop("");
                            bool? result = win.ShowDialog();
                            if (result.HasValue && result.Value)
                            {
                                shops = win.Shops;
                            }
                        }
                        
                        // The task wraps BatchUploadOrUpdateProducts; the object array supplies
                        // its product and shop arguments, and the delegate's third parameter is a
                        // GTATask.
                        TaskEngine.AddTask(new GTATask(lang.BatchPublished, new Action<WishProduct[], WishShop[], GTATask>(_viewModel.ProBLL.BatchUploadOrUpdateProducts), true, true, new object[] { prds, shops }));
                    }
                }
            }
        }

        private void BatchSaveAs_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageBatchSaveAs);
            WishShop[] shops = null;
            // Unlike batch publishing, shops are chosen first, and verification and the selection
            // check run only after the dialog is confirmed.
            var win = new SelectShop("是否执行批量另存操作?");
            bool? result = win.ShowDialog();
            if (result.HasValue && result.Value)
            {
                shops = win.Shops;
                if (_viewModel.GetVerify() && CheckSelectProducts())
                {
                    var prds = GetSelectedProducts();
                    // The save runs on a background thread with the selected products and chosen
                    // shops; failures reach DefaultCallback.
                    ThreadProxy.Execute(_viewModel.BatchSaveAs, prds, shops, DefaultCallback);
                }
            }
        }

        private void WishGather_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageWishGather);
            if (_viewModel.GetVerify())
            {
                new GatherWishWindow().ShowDialog();
            }
        }

        private void UploadPictures_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageUploadPictures);
            // A non-empty shop array opens the shop selection window owned by this page's window;
            // an empty one shows the "not bound" message.
            var shops = _viewModel.UploadPictures();
            if (shops.Length != 0)
                new SelectedAilShop(AppContext.CurrentShop, shops) { Owner = Window.GetWindow(this) }.ShowDialog();
            else
                MessageBoxHelper.ShowMessage(lang.NotBindingAilShop);
        }

        private void BatchSkuStock_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.BtachSkuStock);
            new BatchSkuStock() { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void ImportData_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageImportData);
            //excel批量修改产品
            _viewModel.ImportData();
        }

        /// <summary>
        /// 批量操作-导出选中产品
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void ExportSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageExportSelect);
            // Export happens only after the secondary password check succeeds for this page.
            if (VerifySecondaryPassword.Verify(this))
            {
                WishProduct[] prds = GetSelectedProducts();
                // The selection is exported without a selection check, so an empty array may be
                // passed.
                _viewModel.ExportDatas(prds);
            }
        }


        private void BatchCustom_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageBatchCustom);
            // The dialog receives the current selection directly, with no selection check.
            new BatchUpdateDeclare(GetSelectedProducts()).ShowDialog();
        }
        private void BatchDownloadImages_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageBatchDownloadImages);
            _viewModel.BatchDownloadImages(GetSelectedProducts());
        }

        private void WatermarkManage_Click(object sender, RoutedEventArgs e)
        {
            // The watermark windows use the view model's shop field rather than this page's
            // _currentShop.
            var win = new WatermarkManage(_viewModel._currentShop, true);
            win.ShowDialog();
        }

        private void WatermarkAdd_Click(object sender, RoutedEventArgs e)
        {
            var watermark = new AddWatermark(_viewModel._currentShop, null);
            watermark.ShowDialog();
        }

        private void WatermarkDefault_Click(object sender, RoutedEventArgs e)
        {
            var watermark = new DefaultWatermarkSettingOld(_viewModel._currentShop);
            watermark.ShowDialog();
        }

        private void Capture_Click(object sender, RoutedEventArgs e)
        {
            // Opens the URL returned by CollectAPI outside the application.
            WebUtility.OpenUrl(CollectAPI.CreateInstance().GetUrl());
        }
        private void AlibabaLogin_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageAlibabaLogin);
            new AlibabaShopManager().ShowDialog();
        }
        private void Capture1688_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductManageCapture1688);
            new CaptureCnAlibaba().ShowDialog();
        }
        private void ImprotForCapture_Click(object sender, RoutedEventArgs e)
        {
            // CaptureProducts receives ImportDelegate and calls it back with the captured
            // products.
            BaseWindow win = new CaptureProducts(_currentShop, ImportDelegate);
            win.ShowDialog();
        }

        private void ImprotForCaptureclick()
        {
            BaseWindow win = new CaptureProducts(_currentShop, ImportDelegate);
            win.ShowDialog();
        }

        /// <summary>
        /// 采集导入代理
        /// </summary>
        /// <param name="product">采集最终产品结果</param>
        /// <param name="isDirectly">是否非弹窗导入</param>
        /// <param name="currentShop">当前操作的店铺</param>
        /// <param name="detailTemplates">获取明细详情模板</param>
        private bool? ImportDelegate(CaptureProduct[] product, bool isDirectly, OnlineShop currentShop, CaptureDelegate.CallBackDetailTemplates detailTemplates)
        {
            // Any exception, including indexing an empty or null array below, makes the result
            // false.
            try
            {
                // The direct path imports all captured products without showing a dialog.
                if (isDirectly)
                {
                    return ProductImport.CaptureImport(product);
                }
                else
                {
                    // More than one product opens the batch dialog; otherwise only product[0] is
                    // shown. For example, 3 products go to the batch window, and 1 goes to the
                    // single-product window.
                    if (product != null && product.Count() > 1)
                    {
                        return IsShowDialog(product, currentShop, detailTemplates);
                    }
                    else
                    {
                        return IsShowDialog(product[0], currentShop, detailTemplates);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// 弹窗 匹配类目和属性
        /// </summary>
        public bool IsShowDialog(CaptureProduct capturePro, OnlineShop toShop, CaptureDelegate.CallBackDetailTemplates detailTemplates)
        {
            // On the UI thread the dialog is shown directly.
            if (Application.Current.IsUIThread())
            {
                CollectASingle win = new CollectASingle(capturePro, toShop, detailTemplates);
                bool? dialogResult = win.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    // True only when the single-product dialog closes with true; false and null
                    // both give false.
                    return true;
                }
                return false;
            }
            else
            {
                // Off the UI thread, this overload is re-entered on the dispatcher. The calling
                // thread blocks until the dialog closes, and the boxed result is cast back to
                // bool.
                return (bool)Application.Current.Dispatcher.Invoke(new Func<CaptureProduct, OnlineShop, CaptureDelegate.CallBackDetailTemplates, bool>(IsShowDialog), capturePro, toShop, detailTemplates);
            }
        }

        /// <summary>
        /// 弹窗
        /// </summary>
        public bool IsShowDialog(CaptureProduct[] capturePros, OnlineShop toShop, CaptureDelegate.CallBackDetailTemplates detailTemplates)
        {
            // Same threading pattern as the single-product overload, but the batch template
            // selection window receives the whole array.
            if (Application.Current.IsUIThread())
            {
                BatchImportSelectTemplate win = new BatchImportSelectTemplate(capturePros, toShop, detailTemplates);
                bool? dialogResult = win.ShowDialog();
                if (dialogResult.HasValue && dialogResult.Value)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<CaptureProduct[], OnlineShop, CaptureDelegate.CallBackDetailTemplates, bool>(IsShowDialog), capturePros, toShop, detailTemplates);
            }
        }
    }
}
