/*
 * A window for reviewing forecast records built from a set of AliOrder items, submitting them,
 * deleting them and assigning a target logistics company to them. The OrderForecasBLL instance is
 * the DataContext and holds the shared state: the selected category, the wait overlay (IsWaiting
 * and WaitMessage) and the per-item Filter used by the list. Each long operation follows the same
 * order: switch the wait overlay on, run the work through ThreadProxy.Execute, then switch the
 * overlay off, report any error, and call refresh to re-filter the list and recount. Button
 * visibility depends on whether the selected category's status is Success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using LogisticsBLL = JSON.GTA.LogisticsNew.BLL.LogisticsBLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderForecasManager.xaml 的交互逻辑
    /// </summary>
    public partial class OrderForecasManager : BaseWindow
    {
        /// <summary>
        /// Created in the constructor and used for the rest of the window's life; every handler
        /// reads and writes state through it.
        /// </summary>
        private OrderForecasBLL orderForecasBLL;

        /// <summary>
        /// 初始化预报单管理器
        /// </summary>
        public OrderForecasManager(IEnumerable<AliOrder> orders)
        {
            InitializeComponent();
            // The window binds to the business object, so its wait flag and message drive the
            // overlay shown while background work runs.
            this.DataContext = orderForecasBLL = OrderForecasBLL.CreateInstance();
            // The handler is attached before Init runs, so a category change raised during loading
            // also updates the buttons and the list.
            orderForecasBLL.SelectedCategoryChanged += orderForecasBLL_SelectedCategoryChanged;
            orderForecasBLL.IsWaiting = true;
            orderForecasBLL.WaitMessage = "正在加载数据，请稍后...";
            JSON.GTA.Utilities.ThreadProxy.Execute(() =>
            {
                orderForecasBLL.Init(orders);
            }, result =>
            {
                orderForecasBLL.IsWaiting = false;
                orderForecasBLL.WaitMessage = string.Empty;
                // The view is applied once after loading because the list may have been filtered
                // before any data existed.
                SelectedCategoryChanged();
            });
        }
        /// <summary>
        /// 选择类别 发生改变时 处理日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void orderForecasBLL_SelectedCategoryChanged(object sender, ChangedEventArgs<OrderForecasBLL.Category> e)
        {
            SelectedCategoryChanged();
        }
        /// <summary>
        /// 选择类别 发生改变时 刷新视图
        /// </summary>
        private void SelectedCategoryChanged()
        {
            // This method can be reached from a background callback. When not on the UI thread, it
            // calls itself again through the dispatcher with a synchronous Invoke, so the controls
            // are only touched on the UI thread.
            if (ApplicationExt.IsUIThread(Application.Current))
            {

                // With no selected category, the buttons and the list are left unchanged.
                if (orderForecasBLL.SelectedCategory != null)
                {
                    // For a Success category only the re-forecast button is shown. Every other
                    // status shows the submit, setting and batch-edit tools instead.
                    if(orderForecasBLL.SelectedCategory.Status == ForecasStatusEnum.Success)
                    {
                        restSubmit.Visibility = System.Windows.Visibility.Visible;
                        submitTool.Visibility = System.Windows.Visibility.Collapsed;
                        settingTool.Visibility = System.Windows.Visibility.Collapsed;
                        batchUpdate.Visibility = System.Windows.Visibility.Collapsed;

                    }
                    else
                    {
                        restSubmit.Visibility = System.Windows.Visibility.Collapsed;
                        submitTool.Visibility = System.Windows.Visibility.Visible;
                        settingTool.Visibility = System.Windows.Visibility.Visible;
                        batchUpdate.Visibility = System.Windows.Visibility.Visible;
                    }
                    // Refresh makes the list run listView_Filter again for every item, so the rows
                    // match the newly selected category.
                    listView.Refresh();
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(SelectedCategoryChanged));
            }
        }
        /// <summary>
        /// 处理 listView 的过滤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            // The decision for each row is made entirely by the business object, which is why
            // refresh re-runs this filter whenever the category or the search text changes.
            e.Accepted = orderForecasBLL.Filter(e.Item);
        }
        /// <summary>
        /// 全选或全取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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
        /// 检查是否已经选中要操作的数据
        /// </summary>
        /// <returns></returns>
        public bool CheckIsSelect()
        {
            // When nothing is selected, the user is shown a message and the caller skips the
            // operation.
            if (this.listView.SelectedItems.Count > 0)
                return true;
            MessageBoxHelper.ShowMessage("请选择要操作的数据！");
            return false;
        }

        /// <summary>
        /// 获取已选中预报备单
        /// </summary>
        public AliForecasRecord[] ForecasRecords
        {
            get
            {
                // A new array is built from the current selection on every read. Cast throws if
                // any selected item is not an AliForecasRecord.
                return this.listView.SelectedItems.Cast<AliForecasRecord>().ToArray();
            }
        }
        /// <summary>
        /// 提交预报
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                orderForecasBLL.IsWaiting = true;
                orderForecasBLL.WaitMessage = "正在提交预报，请稍后...";

                // The selected records are captured when the call is made and passed to Submit.
                // The callback clears the overlay, shows an error message if there was one, and
                // refreshes whether or not the submit succeeded.
                JSON.GTA.Utilities.ThreadProxy.Execute(orderForecasBLL.Submit, this.ForecasRecords, result =>
                {
                    orderForecasBLL.IsWaiting = false;
                    orderForecasBLL.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    refresh();
                });
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Searce_Click(object sender, RoutedEventArgs e)
        {
            refresh();
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        private void refresh()
        {
            SelectedCategoryChanged();
            // The view is re-applied before ReCount runs.
            orderForecasBLL.ReCount();
        }
        /// <summary>
        /// 查询订单编号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Searching runs only when Enter is pressed, not on every keystroke.
            if (e.Key == Key.Return)
            {
                refresh();
            }
        }
        /// <summary>
        /// 清除订单搜索框文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // 清除订单搜索框文本 重新加载列表
            if (string.IsNullOrEmpty(((TextBox)sender).Text))
            {
                // Refresh runs here only when the box becomes empty, so clearing the search brings
                // back the full list without pressing Enter.
                refresh();
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                orderForecasBLL.IsWaiting = true;
                orderForecasBLL.WaitMessage = "正在删除选择数据，请稍后...";
                // Runs the same way as Submit_Click, but calls Delete on the selected records.
                JSON.GTA.Utilities.ThreadProxy.Execute(orderForecasBLL.Delete, this.ForecasRecords, result =>
                {
                    orderForecasBLL.IsWaiting = false;
                    orderForecasBLL.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        
                    }
                    refresh();
                });
            }
        }
        /// <summary>
        /// 物流商选择器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            ForecasSetting forecastSetting = new ForecasSetting();
            // The data reloads only when the settings dialog returns true. The callback only
            // clears the overlay, so the list is not re-filtered here.
            if (forecastSetting.ShowDialog() == true)
            {
                orderForecasBLL.IsWaiting = true;
                orderForecasBLL.WaitMessage = "正在刷新，请稍后...";
                JSON.GTA.Utilities.ThreadProxy.Execute(() =>
                {
                    orderForecasBLL.Refresh();
                }, result =>
                {
                    orderForecasBLL.IsWaiting = false;
                    orderForecasBLL.WaitMessage = string.Empty;

                });
            }
        }

        /// <summary>
        /// 重新预报
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RestSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // Before the records are submitted again, the user can choose a new company for
                // them. If that dialog is cancelled, the records are submitted with their current
                // targets.
                setForecastCompany();
                orderForecasBLL.IsWaiting = true;
                orderForecasBLL.WaitMessage = "正在提交预报，请稍后...";

                JSON.GTA.Utilities.ThreadProxy.Execute(orderForecasBLL.Submit, this.ForecasRecords, result =>
                {
                    orderForecasBLL.IsWaiting = false;
                    orderForecasBLL.WaitMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    // ForecasRecords is read again after the submit, so the records checked here
                    // are those selected when the callback runs.
                    var forecasRecordS = this.ForecasRecords.Where(s => s.ForecasStatus == ForecasStatusEnum.Fail);
                    if (forecasRecordS != null && forecasRecordS.Any())
                    {
                        // The hint dialog receives the number of failed records and their order
                        // ids. The list is refreshed only when at least one record failed.
                        ForecastHintMessage hintMessage = new ForecastHintMessage(forecasRecordS.Count(), forecasRecordS.Select(s => s.OrderId).ToList());
                        hintMessage.ShowDialog();
                        refresh();
                    }
                });
            }
        }
        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Batch_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // Reassigns the company on the selected records without submitting them.
                // Unsupported records are marked Fail right away.
                setForecastCompany();
             
            }
        }
        /// <summary>
        /// 设置预报订单物流商。
        /// </summary>
        private void setForecastCompany()
        {
            SelectForecasCompany dialog = new SelectForecasCompany();
            // Records change only if the company dialog returns true.
            if (dialog.ShowDialog() == true)
            {
                var configList = LogisticsBLL.CreateInstance().ForecastCompanies;
                foreach (var item in ForecasRecords)
                {
                    // The forecast configuration is matched by comparing its SmtChannelCode with
                    // the record's SourceLogisticsServiceName. If several entries match, the first
                    // one is used.
                    var forecastConfig = configList.FirstOrDefault(s => s.SmtChannelCode == item.SourceLogisticsServiceName);

                    if (forecastConfig != null)
                    {
                        // Inside that configuration, the entry for the company picked in the
                        // dialog supplies the target channel.
                        var target = forecastConfig.ForecastSupportList.FirstOrDefault(s => s.CompanyCode == dialog.SelectCompany);
                        if (target != null)
                        {
                            // On a match, the record gets the company description, the company
                            // code as text, the channel and the chosen account. Its status is
                            // reset to NotForecas and its error is cleared, so it can be submitted
                            // again.
                            item.TargeLogisticsComplany = target.CompanyCode.GetDescription();
                            item.TargeLogisticsComplanyCode = target.CompanyCode.ToString();
                            item.TargeLogisticsChannel = target.ChannelCode;
                            item.LogisticsAccountId = dialog.SelectAccountId;
                            item.ForecasStatus = ForecasStatusEnum.NotForecas;
                            item.ErrorMessage = string.Empty;
                        }
                        else
                        {
                            // The company is not supported for this record's channel, so the
                            // targets are cleared, the account is set to 0 and the record is
                            // marked Fail with an explanation.
                            item.ErrorMessage = "不支持使用" + dialog.SelectCompany.GetDescription() + "预报";
                            item.TargeLogisticsChannel = null;
                            item.TargeLogisticsComplany = null;
                            item.TargeLogisticsComplanyCode = null;
                            item.LogisticsAccountId = 0;
                            item.ForecasStatus = ForecasStatusEnum.Fail;
                        }
                    }
                    else
                    {
                        // No configuration exists for the record's source channel. The record gets
                        // the same failure handling as an unsupported company.
                        item.ErrorMessage = "不支持使用" + dialog.SelectCompany.GetDescription() + "预报";
                        item.TargeLogisticsChannel = null;
                        item.TargeLogisticsComplany = null;
                        item.TargeLogisticsComplanyCode = null;
                        item.LogisticsAccountId = 0;
                        item.ForecasStatus = ForecasStatusEnum.Fail;
                    }
                }
            }
        }
    }
}
