/*
 * Window code-behind for browsing products through a search tree, paging the results and importing
 * selected products, with FindProductsViewModel as its DataContext holding all state. Tree
 * selection and the search buttons set the view model's wait flag and run its Search on a worker
 * through ThreadProxy; the view model's callback clears the flag. Actions that need authorization
 * first ask the view model whether a token exists. If none does, they show the Findtoken dialog
 * and, when it returns true, retry or re-check the token. Import sends the selected ids to
 * FindMoldeList and passes each returned model to UpdateItems, whose confirmDatas list is exposed
 * as SelectedDatas.
 */
using System.Windows;
using System.ComponentModel;
using JSON.GTA.Utilities;
using System.Windows.Controls;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using System.Collections.Generic;
using JSON.GTA.BLL;
using JSON.GTA.Distributor;
using System;
using System.Linq;

namespace JSON.GTA.ControlLibrary
{
    public partial class FindProducts : BaseWindow
    {
        /// <summary>
        /// Created in the constructor and used by every handler; loading state, the token flag and
        /// the imported results all live here.
        /// </summary>
        private FindProductsViewModel _viewModel;

        public FindProducts()
        {
            InitializeComponent();
            // Page-size choices for the combo box; the view model's default PageSize of 10 matches
            // the first entry.
            this.cbxPageSize.ItemsSource = new List<int>() { 10, 20, 30, 50, 100 };
            // Constructing the view model starts the background load of the search tree and the
            // token check, so the window opens in the waiting state.
            this.DataContext = this._viewModel = new FindProductsViewModel();
            this.searchTree.SelectedItemChanged += SearchTree_SelectedItemChanged;
            this.productList.ClickProductDetail += ProductList_ClickProductDetail;
            this.productList.ClickProductXieYi += ProductList_ClickProductXieYi;
          
        }
        /// <summary>
        /// If a token exists, opens the URL built from the clicked product's EnterpriseId.
        /// Otherwise the token dialog is shown and, on success, the handler calls itself, which
        /// checks the token again. If the user cancels, findToken returns false and nothing else
        /// happens.
        /// </summary>
        private void ProductList_ClickProductXieYi(object sender, EventArgs e)
        {
            if (this._viewModel.FindAccessToken())
            {
                // The list control raises the event with the clicked product model as sender; any
                // other sender is ignored.
                DRPProductModel model = sender as DRPProductModel;
                if (model != null)
                {       
                    ProcessHelper.OpenUri(_viewModel.GetXieYiWebUrl(model.EnterpriseId));
                }
                return;
            }

            if (this.findToken())
            {
                this.ProductList_ClickProductXieYi(sender, e);
            }
        }
        /// <summary>
        /// Same flow as the XieYi handler, but the URL is built from the product's ProductId.
        /// </summary>
        private void ProductList_ClickProductDetail(object sender, EventArgs e)
        {

            if (this._viewModel.FindAccessToken())
            {

                DRPProductModel model1 = sender as DRPProductModel;
                if (model1 != null)
                {
                    ProcessHelper.OpenUri(_viewModel.GetProductWebUrl(model1.ProductId)); 

                }
                return;
            }

            if (this.findToken())
            {
                this.ProductList_ClickProductDetail(sender, e);
            }
        }

        private void SearchTree_SelectedItemChanged(object sender, EventArgs e)
        {
            // The tree's selection is copied into the view model first because Search reads
            // SelectedSearchItem.Code; the search always fetches page 1.
            var searchTree = sender as SearchTree;
            this._viewModel.SelectedSearchItem = searchTree.SelectedItem;
            this._viewModel.IsWaiting = true;
            this._viewModel.WaitMessage = lang.Loading;
            ThreadProxy.Execute(_viewModel.Search, 1,_viewModel.searchCallbackMethod);
        }
        /// <summary>
        /// 列表中是否有选中项
        /// </summary>
        public bool HasSelected
        {
            get
            {
                return this.productList.SelectedItems.Length > 0;
            }
        }

        /// <summary>
        /// 是否启用选中过的产品类型名称，产品属性名称
        /// </summary>
        public bool IsLaodAttrName { get; set; }

        /// <summary>
        /// 选择窗口的返回值
        /// </summary>
        public bool Result { get; set; }


        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 选择的搜索结果
        /// </summary>
        public List<DRPProductModel> SelectedDatas
        {
            get
            {
                return this._viewModel.confirmDatas;
            }
        }



        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {         

            // IsAccessToken holds the result of the last FindAccessToken call and is not queried
            // again here.
            if (this._viewModel.IsAccessToken)
            {
                if (this.HasSelected)
                {
                    // Confirmation appears only when at least one selected row already has IsDRP
                    // set; answering no cancels the import.
                    if (productList.SelectedItems.Count(i => i.IsDRP) == 0 || MessageBoxHelper.ConfirmYesNo("已分销过的产品，是否覆盖？"))
                    {
                        this._viewModel.IsWaiting = true;
                        this._viewModel.WaitMessage = "正在获取产品数据.....";
                        // Only ProductIds go to the worker; the full models that come back are
                        // merged by FindModelCallback.
                        ThreadProxy.Execute(_viewModel.FindMoldeList, productList.SelectedItems.Select(i => i.ProductId).ToArray(), FindModelCallback);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
                }
            }
            else
            {
                if (findToken())
                {
                    // After authorization the token state is re-checked in the background so
                    // IsAccessToken updates; the import itself is not retried and needs another
                    // click.
                    ThreadProxy.Execute(_viewModel.FindAccessToken, null, null);
                }
            }

        }

        /// <summary>
        /// A DRPException with MessageCode "401" reopens the authorization dialog; any other error
        /// is shown as a message. On success each returned model goes to UpdateItems, which marks
        /// the row imported or records its error.
        /// </summary>
        private void FindModelCallback(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                if ((e.Error as DRPException)?.MessageCode == "401")
                {

                    this.findToken();
                }
                else
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
                this._viewModel.IsWaiting = false;
            }
            else
            {
                DRPProductModel[] models = e.Result as DRPProductModel[];
                foreach (var model in models)
                {
                    _viewModel.UpdateItems(model);
                }
            }
            this._viewModel.IsWaiting = false;
        }
       /// <summary>
       /// Shows the dialog modally; returns true only when the dialog set DialogResult to true.
       /// Cancel or closing gives false or null, both treated as false.
       /// </summary>
       private bool findToken()
        {
            var findtoken = new Findtoken() { Title="分销商授权",Owner=this};
            bool? result=  findtoken.ShowDialog();
            return result.HasValue && result.Value;
        }
        private void token_Click(object sender, RoutedEventArgs e)
        {
            if (this.findToken())
            {

                  ThreadProxy.Execute(_viewModel.FindAccessToken, null, null);
            }
            
        }

        private void Refreshtoken_Click(object sender, RoutedEventArgs e)
        {
              ThreadProxy.Execute(this._viewModel.RefreshAccessToken, RefreshtokenCallback, null);
        }
        /// <summary>
        /// A "401" (thrown by RefreshAccessToken when no token exists) opens the authorization
        /// dialog; if the user authorizes, no message is shown. If they decline, or the error is
        /// anything else, its message is displayed.
        /// </summary>
        private void RefreshtokenCallback(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                DRPException drpEx = e.Error as DRPException;
                if(drpEx!=null &&drpEx.MessageCode=="401" && findToken())
                {
                    return;
                }
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            this._viewModel.IsWaiting = false;
        }

        // 清除强行授权
        private void Clertoken_Click(object sender, RoutedEventArgs e)
        {
            // ClerToken deletes the local token and then re-checks, so IsAccessToken becomes
            // false.
            ThreadProxy.Execute(this._viewModel.ClerToken, null, null);
        }

        #region 显示进度

        /// <summary>
        /// 显示进度
        /// </summary>
        /// <param name="message"></param>
        private void SetMessage(string message)
        {
            // Runs SetProgressMessage directly on the UI thread and marshals through the
            // dispatcher from any other thread.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                SetProgressMessage(message);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action<string>(SetProgressMessage), message);
            }
        }

        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closing is refused while a background operation holds IsWaiting; otherwise Result is
            // set to true, whether or not anything was imported.
            if (_viewModel.IsWaiting)
            {
                e.Cancel = true;
            }
            else
            {
                this.Result = true;
            }
        }
        private void ResetSearch_Click(object sender, RoutedEventArgs e)
        {
             // Clears the search text, then searches page 1 under the currently selected tree
             // item.
             _viewModel.SearchText = string.Empty;
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = lang.Loading;
            ThreadProxy.Execute(_viewModel.Search, 1,_viewModel.searchCallbackMethod);

        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = lang.Loading;
            ThreadProxy.Execute(_viewModel.Search,1,_viewModel.searchCallbackMethod);
        }
    }
}
