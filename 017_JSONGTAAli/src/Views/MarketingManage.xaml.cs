using JSON.GTA.Ali.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 营销活动管理界面
    /// </summary>
    public partial class MarketingManage
    {
        /// <summary>
        /// 营销活动业务处理
        /// </summary>
        private MarketingBLL _marketingBLL;

        /// <summary>
        /// Initializes a new instance of the <see cref="MarketingManage"/> class.
        /// </summary>
        /// <param name="currentShop">当前选择的店铺</param>
        public MarketingManage(OnlineShop currentShop)
        {
            this.InitializeComponent();
            // The same MarketingBLL instance serves as DataContext and as the worker for downloads
            // and deletes, so IsWaiting and WaitMessage set here drive the bound busy indicator.
            this.DataContext = this._marketingBLL = MarketingBLL.EnsureInstance(currentShop);
            // This subscribes to an instance obtained through EnsureInstance, and no unsubscribe
            // is shown here.
            this._marketingBLL.SelectedCategoryChanged += this._marketingBLL_SelectedCategoryChanged;
        }

        /// <summary>
        /// 处理 SelectedCategoryChanged事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void _marketingBLL_SelectedCategoryChanged(object sender, ComponentModel.ChangedEventArgs<MarketingBLL.Category> e)
        {
            // A category change can fire before the view finishes initializing, and refreshing the
            // list then is skipped.
            if (this.IsInitialized)
            {
                this.listView.Refresh();
            }
        }

        /// <summary>
        /// Handles the Click event of the CreateProm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CreateProm_Click(object sender, RoutedEventArgs e)
        {
            AddMarketing editWindow = new AddMarketing(this._marketingBLL, null, null);
            editWindow.ShowDialog();
        }

        /// <summary>
        /// Handles the Click event of the Download control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            DownloadMarketing downloadWindow = new DownloadMarketing();
            if (downloadWindow.ShowDialog() == true)
            {
                // The busy flag is raised before the background start. DefaultCallBack always
                // clears it, whether the work succeeded or failed.
                this._marketingBLL.IsWaiting = true;
                // Download
                ThreadProxy.Execute(this._marketingBLL.Download, downloadWindow.PromotionTypes, this.DefaultCallBack);
            }
        }

        /// <summary>
        /// Handles the Click event of the MarketTempsSelect control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MarketTempsSelect_Click(object sender, RoutedEventArgs e)
        {
            PromotionProductTemplate template = ((ToolButton)sender).Tag as PromotionProductTemplate;
            if (template != null && MessageBoxHelper.ConfirmYesNo("确定使用[" + template.TemplateName + "]中的产品数据创建活动？", Window.GetWindow(this)))
            {
                // The template's product data is passed as the initial product set with no
                // existing promotion, so this creates a new promotion instead of editing one.
                AddMarketing editWindow = new AddMarketing(this._marketingBLL, null, PromotionProductTemplate.SetPromoPro(template));
                editWindow.ShowDialog();
            }
        }

        /// <summary>
        /// 数据状态回调方法
        /// </summary>
        /// <param name="result">线程结果对象</param>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // Runs as the completion callback for every background operation here. It resets the
            // waiting state first, so an error message box appears with the UI already unlocked.
            this._marketingBLL.IsWaiting = false;
            this._marketingBLL.WaitMessage = string.Empty;

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        #region 活动管理

        /// <summary>
        /// Handles the Click event of the SelectAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        /// <summary>
        /// 是否有选中项
        /// </summary>
        /// <returns>if selecteditems count bigger than zero return true,otherwise return false</returns>
        private bool IsSelect()
        {
            // Shows a message and returns false when nothing is selected, so callers can simply
            // test it before acting.
            if (this.listView.SelectedItems.Count <= 0)
            {
                MessageBoxHelper.ShowMessage("请选择要操作的项");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the Filter event of the listView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="JSON.GTA.Controls.FilterEventArgs"/> instance containing the event data.</param>
        private void listView_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = this._marketingBLL.Filter(e.Item);
        }

        /// <summary>
        /// Handles the Click event of the Operate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Operate_Click(object sender, RoutedEventArgs e)
        {
            // The promotion comes from the hyperlink's Tag. Passing it as the second argument
            // opens the editor on that promotion rather than creating a new one.
            MarketingPromotion promotion = ((Hyperlink)sender).Tag as MarketingPromotion;
            AddMarketing editWindow = new AddMarketing(this._marketingBLL, promotion, null);
            editWindow.ShowDialog();
        }

        /// <summary>
        /// Handles the Click event of the DeleteProduct control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void DeleteProduct_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelect() && MessageBoxHelper.ConfirmYesNo("确定删除当前选择活动中已经下架的产品？"))
            {
                // The selection is copied into an array on the UI thread, before the background
                // call, so later selection changes do not affect the work in progress.
                MarketingPromotion[] promotions = this.listView.SelectedItems.Cast<MarketingPromotion>().ToArray();
                this._marketingBLL.IsWaiting = true;
                this._marketingBLL.WaitMessage = "正在执行删除操作...";
                ThreadProxy.Execute(this._marketingBLL.DeletePromotionProducts, promotions, this.DefaultCallBack);
            }
        }

        /// <summary>
        /// 批量添加库存
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BatchAddInventory_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelect())
            {
                // Only single-item shop discount promotions can be restocked. Other selected
                // promotions are dropped without warning.
                IEnumerable<MarketingPromotion> promotions = this.listView.SelectedItems.Cast<MarketingPromotion>()
                    .Where(p => p.MarketingType == PromotionType.ProductDiscount);
                
                if (!promotions.Any())
                {
                    MessageBoxHelper.ShowMessage("请选择店铺单品折扣折扣活动！");
                    return;
                }

                int count = 0;
                // A cancelled dialog or a count of zero or less does nothing. For example,
                // entering 20 adds 20 units to the chosen promotions.
                if (InputDialog.ShowInputDialog("请输入要添加的库存数量", ref count) && count > 0)
                {
                    this._marketingBLL.IsWaiting = true;
                    this._marketingBLL.WaitMessage = "正在对选中的单品折扣活动商品补库存...";
                    // ToArray materialises the deferred Where on the UI thread, so the worker
                    // never enumerates SelectedItems itself.
                    ThreadProxy.Execute(this._marketingBLL.BatchRestock, promotions.ToArray(), count, this.DefaultCallBack);
                }
            }
        }

        #endregion 活动管理
    }
}
