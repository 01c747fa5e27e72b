/*
 * A window that lists timed online/offline configurations for products in pages, with a delete
 * action and a details dialog for each row. Loading and deleting run a delegate on a background
 * thread through BeginInvoke, then return to the UI thread through the Dispatcher and turn
 * IsShowProgressBar back off there. The nested ViewModel is the DataContext, and changing its
 * PageIndex calls back into UpdateViewData, so moving to another page reloads the list.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ProductUpOrDownManage.xaml 的交互逻辑
    /// </summary>
    public partial class ProductUpOrDownManage : BaseWindow
    {
        ViewModel _viewModel;
        private const int PageSize = 20;

        public ProductUpOrDownManage()
        {
            InitializeComponent();
            this.Loaded += ProductUpOrDownManage_Loaded;
            // The ViewModel gets a callback into this window so that setting PageIndex from a
            // binding triggers a reload.
            _viewModel = new ViewModel(() => UpdateViewData());
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// 窗体加载时执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductUpOrDownManage_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateViewData();
        }

        private void UpdateViewData()
        {
            IsShowProgressBar = true;
            var hander = new Func<ListResult<SmtProductOnlineOrOffline>>(() =>
            {
                try
                {
                    return null;
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString());
                    return null;
                }

            });
            // The completion callback runs on a worker thread, so EndInvoke collects the result
            // there, and the view model and progress bar are updated only inside
            // Dispatcher.Invoke.
            hander.BeginInvoke(result =>
            {
                ListResult<SmtProductOnlineOrOffline> productUpOrDowns = hander.EndInvoke(result);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // A null result leaves the current list and paging as they are but still hides
                    // the progress bar.
                    if (productUpOrDowns != null)
                    {
                        _viewModel.OnlineOrOfflines = productUpOrDowns.Items.ToList();
                        // PageIndex is assigned after the items. Its setter reloads only when the
                        // value differs, so a server page equal to the current one does not start
                        // another fetch.
                        _viewModel.PageIndex = productUpOrDowns.PageIndex;
                        _viewModel.PageCount = productUpOrDowns.PageCount;
                    }

                    IsShowProgressBar = false;

                }));
            }, null);

        }

        #region 删除按钮
        /// <summary>
        /// 删除单个
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteSingle_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation runs before any work starts, so declining returns without showing
            // the progress bar.
            if (!MessageBoxHelper.ConfirmYesNo("删除定时上下架配置", "是否删除选中配置", this))
                return;
            var hyperlink = sender as Hyperlink;
            var item = hyperlink.Tag;
            IsShowProgressBar = true;
            var hander = new Func<bool>(() =>
            {
                try
                {

                    return true;
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString());
                    return false;
                }

            });
            hander.BeginInvoke(result =>
            {
                bool bResult = hander.EndInvoke(result);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The list is reloaded only after a successful delete; on failure it keeps its
                    // current rows.
                    if (bResult)
                    {
                        UpdateViewData();
                    }
                    IsShowProgressBar = false;
                }));
            }, null);

        }

        private void SelctSingle_Click(object sender, RoutedEventArgs e)
        {
            var hyperlink = sender as Hyperlink;
            var item = hyperlink.Tag as SmtProductOnlineOrOffline;
            // The dialog title combines the display name of ExecuteType, ProductQtd and SeqId in
            // parentheses. For example, a display name X, a quantity of 5 and a SeqId of 12
            // produce "X5个产品详情(12)".
            string sTitle = string.Format("{0}{1}个产品详情({2})", DisplayHelper.GetDisplayName(item.ExecuteType), item.ProductQtd.ToString(), item.SeqId.ToString());
            // SeqId is cast to int to identify the records shown by the dialog.
            ProductUpOrDownRecords dia = new ProductUpOrDownRecords((int)item.SeqId, sTitle);
            dia.ShowDialog();
        }

        #endregion

        public class ViewModel : PropertyChangedObject
        {
            private Action updateViewData;

            public ViewModel(Action updateViewData)
            {
                this.updateViewData = updateViewData;
            }

            private List<SmtProductOnlineOrOffline> _onlineOrOfflines;
            public List<SmtProductOnlineOrOffline> OnlineOrOfflines
            {
                get { return _onlineOrOfflines; }
                set
                {
                    // The reference check skips the change notification when the same list
                    // instance is assigned again.
                    if (_onlineOrOfflines != value)
                    {
                        _onlineOrOfflines = value;
                        this.OnPropertyChanged("OnlineOrOfflines");
                    }
                }
            }

            private int _pageIndex = 1;
            public int PageIndex
            {
                get { return _pageIndex; }
                set
                {
                    if (_pageIndex != value)
                    {
                        _pageIndex = value;

                        this.OnPropertyChanged("PageIndex");
                        // A real page change raises PropertyChanged first and then calls the
                        // window's UpdateViewData to fetch that page.
                        updateViewData();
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
                        this.OnPropertyChanged("PageCount");
                    }
                }
            }
        }
    }
}
