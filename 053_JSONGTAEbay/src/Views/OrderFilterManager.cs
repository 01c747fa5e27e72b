/*
 * Backs a window that creates, edits, deletes or copies a saved order filter, holding its state in
 * an OrderFilterViewModels that is also the DataContext. The constructor fills the status list and
 * the condition-kind combos, binds the view model and, when an existing filter is passed, restores
 * the state that is not bound. The add and remove handlers change the view model's collections
 * through dialogs and skip duplicates. Save copies the list selection and checkbox state into the
 * view model, saves only when Error is blank and closes on success. Save-as removes the filter ID
 * and then runs the same save path.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Logistics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// OrderFilterManager.xaml 的交互逻辑
    /// </summary>
    public partial class OrderFilterManager : ControlLibrary.BaseWindow
    {
        /// <summary>
        /// Every handler changes this instance's collections, and Save_Click copies the unbound
        /// control state into it before saving.
        /// </summary>
        private OrderFilterViewModels _viewModels;
        /// <summary>
        /// A null filter opens the window for a new filter; only a non-null filter makes the delete
        /// and save-as buttons visible here.
        /// </summary>
        public OrderFilterManager(OrderFilterConditions filter = null)
        {
            InitializeComponent();
            // Save_Click casts the selected items back to EbayOrderStatusCodeType, so every item
            // placed here must be of that type.
            listBox.ItemsSource = new[] { EbayOrderStatusCodeType.PendingConfirm,
                              EbayOrderStatusCodeType.Paid,
                              EbayOrderStatusCodeType.Sent,
                              EbayOrderStatusCodeType.Complete,
                              EbayOrderStatusCodeType.CompletePay,
                              EbayOrderStatusCodeType.UnPaid,
                              EbayOrderStatusCodeType.LocalShipped,
                              EbayOrderStatusCodeType.Recycle,
                              EbayOrderStatusCodeType.SendDiscussing,
                              EbayOrderStatusCodeType.Obsolete,
                              EbayOrderStatusCodeType.ForDeletion};
            // All four kind combos share the same array of FilterConditionKinds values.
            this.fCorderStatusKind.ItemsSource = this.fCCountryKind.ItemsSource = this.fCMarkKind.ItemsSource = this.fCSkuCodeKind.ItemsSource = Enum.GetValues(typeof(FilterConditionKinds)); ;
            // The view model is built before the restore below, which reads OrderStatus from it.
            this.DataContext = _viewModels = new OrderFilterViewModels(filter);
            if (filter != null)
            {
                this.delete.Visibility = Visibility.Visible;
                this.saveAs.Visibility = Visibility.Visible;
                // Saved statuses replace the list's selection only when the array has at least one
                // entry; a null or empty array leaves the selection untouched.
                if (_viewModels.OrderStatus != null && _viewModels.OrderStatus.Length > 0)
                {
                    this.listBox.SelectedItems.Clear();
                    foreach (var item in _viewModels.OrderStatus)
                    {
                        this.listBox.SelectedItems.Add(item);
                    }
                    this.listBox.IsEnabled = true;
                }
                // A null IsContainsNumber checks neither box, so a filter saved with both boxes
                // checked, which Save_Click stores as null, reopens with neither box checked.
                switch (filter.IsContainsNumber)
                {
                    case true:
                        chkContainsNumber.IsChecked = true;
                        break;

                    case false:
                        chkNotContainsNumber.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// 删除事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves the per-item delete buttons: CommandTarget must be the
            // ItemsControl whose ItemsSource implements IList, and CommandParameter is the item to
            // remove.
            var btn = (Button)sender;
            var list = (btn.CommandTarget as ItemsControl).ItemsSource as IList;
            list.Remove(btn.CommandParameter);
        }

        /// <summary>
        /// 添加过滤国家
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddCountry_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the current countries; on OK the whole collection is replaced by
            // a new one rather than changed in place.
            ControlLibrary.SelectCountry select = new ControlLibrary.SelectCountry(_viewModels.FilterCountries);
            if (select.ShowDialog().GetValueOrDefault())
            {
                _viewModels.FilterCountries = new ObservableCollection<CountryCode>(select.CountryList);
            }
        }

        /// <summary>
        /// 移除所有添加筛选国家
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RmoveAllCountry_Click(object sender, RoutedEventArgs e)
        {
            if (ControlLibrary.MessageBoxHelper.Confirm("确定移除所有国家？"))
            {
                _viewModels.FilterCountries.Clear();
            }
        }

        /// <summary>
        /// 添加筛选编码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddSkuCode_Click(object sender, RoutedEventArgs e)
        {
            string _skuCods = string.Empty;
            if (ControlLibrary.InputDialog.ShowInputDialog("请输入商家编码(每个单独一行)", true,ref _skuCods))
            {
                // Splitting on both CR and LF with RemoveEmptyEntries drops blank lines, so
                // "A\r\n\r\nB" yields "A" and "B"; entries are not trimmed.
                string[] cods = _skuCods.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in cods)
                {
                    // Duplicates are found by exact, case-sensitive string match, so "A" and "A "
                    // are both added.
                    if (!_viewModels.ProductSkuCodeList.Contains(item))
                    {
                        _viewModels.ProductSkuCodeList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 移除所有添加筛选编码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveAllSkuCode_Click(object sender, RoutedEventArgs e)
        {
            if (ControlLibrary.MessageBoxHelper.Confirm("确定移除所有商家编码？"))
            {
                _viewModels.ProductSkuCodeList.Clear();
            }
        }

        /// <summary>
        /// 添加产品属性队列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddProperty_Click(object sender, RoutedEventArgs e)
        {
            string _skuCods = string.Empty;
            if (ControlLibrary.InputDialog.ShowInputDialog("请输入产品属性(例如：属性名1:属性值1;属性名2:属性值2，每个单独一行)", true,ref _skuCods))
            {
                string[] cods = _skuCods.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in cods)
                {
                    OrderProductPropertyCollection result;
                    // Lines that TryCreate rejects are skipped without notice, and duplicates are
                    // detected through Compare rather than by reference.
                    if (OrderProductPropertyCollection.TryCreate(item, out result) && !_viewModels.ProductPropertyList.Contains(i => i.Compare(result)))
                    {
                        _viewModels.ProductPropertyList.Add(result);
                    }
                }
            }
        }

        /// <summary>
        /// 移除所有添加属性队列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RmoveAllProperty_Click(object sender, RoutedEventArgs e)
        {
            if (ControlLibrary.MessageBoxHelper.Confirm("确定移除所有产品属性？"))
            {
                _viewModels.ProductPropertyList.Clear();
            }
        }

        /// <summary>
        /// 保存过滤条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A non-blank Error blocks the save and shows that text instead.
                if (string.IsNullOrWhiteSpace(_viewModels.Error))
                {
                    // The list selection is not bound, so it is copied into the view model on
                    // every save.
                    _viewModels.OrderStatus = listBox.SelectedItems.Cast<EbayOrderStatusCodeType>().ToArray();
                    // Both boxes checked stores null and one checked stores its value; with
                    // neither checked, the value already in the view model is kept.
                    if (chkContainsNumber.IsChecked == true && chkNotContainsNumber.IsChecked == true)
                    {
                        _viewModels.IsContainsNumber = null;
                    }
                    else if (chkContainsNumber.IsChecked == true)
                    {
                        _viewModels.IsContainsNumber = true;
                    }
                    else if (chkNotContainsNumber.IsChecked == true)
                    {
                        _viewModels.IsContainsNumber = false;
                    }
                    // When the save reports false, the window stays open so the user can correct
                    // the input.
                    if (_viewModels.SaveOrEditorFilterFile())
                    {
                        Close();
                    }
                }
                else
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage(string.Join(Environment.NewLine, _viewModels.Error));
                }
            }
            catch (Exception ex)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 删除过滤文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (ControlLibrary.MessageBoxHelper.Confirm($"确定删除 <b>{_viewModels.FileName}</b> "))
            {
                // The window closes after the delete call without checking its outcome.
                _viewModels.DeleteFilterFile();
                Close();
            }
        }

        /// <summary>
        /// 关闭编辑窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 添加标记筛选队列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddMarks_Click(object sender, RoutedEventArgs e)
        {
            var select = new SelectMarks();
            // Setting Owner keeps the mark dialog above this window while it is shown.
            select.Owner = this;
            select.Title = "请选择将要筛选的标记";
            if (select.ShowDialog().GetValueOrDefault())
            {
                var markList = select.GetSelectedMarks();
                foreach (var m in markList)
                {
                    // Marks are matched by SeqId, so a mark already in the list is not added
                    // twice.
                    if (!this._viewModels.MarkList.Contains(mark => mark.SeqId == m.SeqId))/*判断添加的标记是否已经在队列中，如果不在就添加到队列中去，防止重复添加导致过滤时有疏漏的发生*/
                    {
                        this._viewModels.MarkList.Add(m);
                    }
                }
            }
        }

        /// <summary>
        /// 移除筛选标记队列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RmoveAllMarks_Click(object sender, RoutedEventArgs e)
        {
            if (ControlLibrary.MessageBoxHelper.Confirm("确定移除所有标记？"))
            {
                this._viewModels.MarkList.Clear();
            }
        }

        private void RmoveAllBuyerChooseLogistics_click(object sender, RoutedEventArgs e)
        {
            if (ControlLibrary.MessageBoxHelper.Confirm("确定移除所有物流?"))
            {
                this._viewModels.BuyerLogistics.Clear();
            }
        }
        /// <summary>
        /// 对已存在的模版进行另存为
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            if (ControlLibrary.MessageBoxHelper.ConfirmYesNo("确认另存为新的模版"))
            {
                // The ID is removed before Save_Click runs, so if validation or saving fails the
                // window stays open with the ID already removed.
                _viewModels.RemoveFilterID();
                Save_Click(sender, e);
            }
        }
    }
}
