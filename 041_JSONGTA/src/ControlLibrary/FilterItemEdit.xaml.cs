/*
 * A modal WPF dialog for editing one order filter item. The constructor wraps the incoming item in
 * a view model and binds it as DataContext. The add and remove handlers change that view model's
 * lists: logistics ways, countries, free-text values, product properties and marks. On OK, the
 * view model's filter object is serialized to JSON and exposed through FilterItem with the filter
 * field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using Newtonsoft.Json;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 过滤器。如果添加了新的过滤项目请追加本类代码
    /// </summary>
    public partial class FilterItemEdit : BaseWindow
    {
        /// <summary>
        /// Bound as DataContext and shared by every handler, so list changes here are what OK later
        /// serializes.
        /// </summary>
        private readonly EditFilterItemViewModel _viewModel;

        public FilterItemEdit(OrderFilterItemModel filterItem, ShopType shopType)
        {
            InitializeComponent();
            DataContext = _viewModel = new EditFilterItemViewModel(filterItem);
            // An empty FilterJson marks a new item, so the title reads "新增" (add); otherwise it
            // reads "编辑" (edit).
            string str = string.IsNullOrEmpty(filterItem.FilterJson) ? "新增" : "编辑";
            this.Title =  str + DisplayHelper.GetGtaAttributeDisplayName(filterItem.FilterField);
        }

        #region events
        //Common
        private void AddLogistics_click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<MemberAliLogisticsWay> all = new ObservableCollection<MemberAliLogisticsWay>(AppContext.OnlineAccount.AliLogisticsWays);
            // The current selection is passed in so the picker opens with it, and a null result
            // leaves the selection unchanged.
            var result = ShowHideConfig.ShowDialog("选择发货物流", all, _viewModel.SelectLogistics, Window.GetWindow(this));
            if (result != null)
            {
                // The whole collection is replaced with the picker's result rather than merged, so
                // deselected ways are dropped.
                _viewModel.SelectLogistics = new ObservableCollection<MemberAliLogisticsWay>(result);
            }
        }

        private void RmoveAllLogistics_click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有物流?"))
            {
                _viewModel.SelectLogistics.Clear();
            }
        }

        //common
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Shared by the delete buttons of every list: CommandTarget must be the ItemsControl
            // and CommandParameter the row's item, otherwise the casts throw.
            var btnEdit = (Button)sender;
            ((System.Collections.IList)((ItemsControl)btnEdit.CommandTarget).ItemsSource).Remove(btnEdit.CommandParameter);
        }

        //common country
        private void AddCountry_Click(object sender, RoutedEventArgs e)
        {
            var frmCountry = new SelectCountry(_viewModel.FilterCountries);
            if (frmCountry.ShowDialog() == true)
            {
                // As with logistics, the country list is replaced by the dialog's full result, not
                // appended to.
                _viewModel.FilterCountries = new ObservableCollection<CountryCode>(frmCountry.CountryList);
            }
        }

        private void RmoveAllCountry_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有国家？"))
            {
                _viewModel.FilterCountries.Clear();
            }
        }

        //common order status and order product status
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            // The current values are prefilled one per line, so the user edits the full list and
            // the result replaces it.
            string strShipMethos = string.Join(Environment.NewLine, _viewModel.MultiSelectListByString);
            if (InputDialog.ShowInputDialog("请输入" + DisplayHelper.GetDisplayName(_viewModel.FilterType) + "(每个单独一行)", true, ref strShipMethos))
            {
                // Splitting on both CR and LF with RemoveEmptyEntries drops the empty piece
                // between them and any blank lines, so "A\r\n\r\nB" yields A and B.
                string[] arrShipMethod = strShipMethos.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _viewModel.MultiSelectListByString.Clear();
                foreach (var item in arrShipMethod)
                {
                    // Duplicate lines are dropped, so "A\nA\nB" yields A and B.
                    if (!_viewModel.MultiSelectListByString.Contains(item))
                    {
                        _viewModel.MultiSelectListByString.Add(item);
                    }
                }
            }
        }

        private void RemoveAllItem_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有" + DisplayHelper.GetDisplayName(_viewModel.FilterType) + "？"))
            {
                _viewModel.MultiSelectListByString.Clear();
            }
        }

        //Product Property
        private void AddProperty_Click(object sender, RoutedEventArgs e)
        {
            string propertyList = string.Join(Environment.NewLine, _viewModel.ProductPropertyList);
            if (InputDialog.ShowInputDialog("请输入产品属性(例如：属性名1:属性值1;属性名2:属性值2，每个单独一行)", true, ref propertyList))
            {
                string[] tmpMulteSelectList = propertyList.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _viewModel.ProductPropertyList.Clear();
                OrderProductPropertyCollection tmpPropertyItem;
                foreach (var item in tmpMulteSelectList)
                {
                    // Lines that TryCreate cannot parse are dropped without any message.
                    if (OrderProductPropertyCollection.TryCreate(item, out tmpPropertyItem))
                    {
                        _viewModel.ProductPropertyList.Add(tmpPropertyItem);
                    }
                }
            }
        }

        private void RmoveAllProperty_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有产品属性？"))
            {
                _viewModel.ProductPropertyList.Clear();
            }
        }

        //Mark
        private void AddMarks_Click(object sender, RoutedEventArgs e)
        {
            var win = new SelectMarks(true) { Owner = this, Title = "请选择将要筛选的标记" };
            var reskt = win.ShowDialog();
            if (reskt == true)
            {
                MemberMark[] mInfos = win.GetSelectedMarks();
                foreach (MemberMark mark in mInfos)
                {
                    // Marks are merged by SeqId rather than replaced, so existing marks stay and a
                    // mark that is already there is not added again.
                    if (!_viewModel.MarkList.Contains(m => m.SeqId == mark.SeqId))
                    {
                        _viewModel.MarkList.Add(mark);
                    }
                }
            }
        }

        private void RmoveAllMarks_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有标记？"))
            {
                _viewModel.MarkList.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Set only when OK succeeds, so callers should read it after ShowDialog returns true.
        /// </summary>
        public OrderFilterItemModel FilterItem { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // If the view model has no filter object, OK does nothing and the dialog stays open.
            if (_viewModel.FilterItem != null)
            {
                // GetValue runs before FilterItem is inspected, so whatever it writes is included
                // in the JSON.
                _viewModel.GetValue();

                string str = string.Empty;
                // When the filter's ToString is empty, FilterJson stays empty, and reopening the
                // item then shows it as new.
                if (!string.IsNullOrEmpty(this._viewModel.FilterItem.ToString()))
                {
                    str = JsonConvert.SerializeObject(_viewModel.FilterItem);
                }

                FilterItem = new OrderFilterItemModel
                {
                     FilterField = _viewModel.FilterType, FilterJson = str
                };
                // In WPF, setting DialogResult closes the modal window and makes ShowDialog return
                // true.
                DialogResult = true;
            }
        }
    }
}
