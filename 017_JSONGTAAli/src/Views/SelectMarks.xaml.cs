/*
 * A modal dialog lists member marks, filtered by type and cancel flag, for the user to pick from;
 * the caller reads the picks with GetSelectedMarks after ShowDialog returns true. In setting mode
 * a checkbox is shown that saves the shop's AutoPrintMarkForm flag through AccountBLL on every
 * click. When failed print details are passed in, the dialog shows how many distinct orders failed
 * and a link that opens their details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BasicLibrary;
using DataStorage = JSON.GTA.Entity.DataStorage;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectMarks.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMarks
    {
        private readonly bool _isAll;
        private readonly OnlineShop _currentShop;

        private List<PrintFailedOrderDetail> _printFaileds;
        public SelectMarks(OnlineShop currentShop, bool isAll = false,bool isSetting=false,List<PrintFailedOrderDetail> printFaileds=null)
        {
            _currentShop = currentShop;
            _isAll = isAll;
            _printFaileds = printFaileds;
            InitializeComponent();
            if (isSetting)
            {
                this.checkBoxShow.Visibility =Visibility.Visible;
                // The cast requires the shop's Setting to be an AliShopSetting, otherwise it
                // throws InvalidCastException.
                this.checkBoxShow.IsChecked = ((AliShopSetting)_currentShop.Setting).AutoPrintMarkForm;
            }
            if(printFaileds!=null&&printFaileds.Any())
            {
                this.txtTips.Visibility = System.Windows.Visibility.Visible;
                this.txtShowDetail.Visibility = System.Windows.Visibility.Visible;
                this.txtFailTips.Visibility = System.Windows.Visibility.Visible;
                // Rows are counted by distinct OrderId, so three detail rows covering two orders
                // display 2.
                this.txtFailTips.Text = string.Format("打印失败{0}笔订单", printFaileds.Select(s => s.OrderId).Distinct().Count());
            }
        }

        private void Mark_Filter(object sender, FilterEventArgs e)
        {
            var mark = (MemberMark)e.Item;
            // Crm marks are always hidden, Remind marks pass only when _isAll is set, and a mark
            // passes only if IsCancel is true.
            e.Accepted = (mark.MType != MarkType.Crm) && (_isAll || mark.MType != MarkType.Remind) && mark.IsCancel;
        }

        public MemberMark[] GetSelectedMarks()
        {
            // OfType drops selected items that are not MemberMark; with nothing selected the
            // result is an empty array.
            return listBox.SelectedItems.OfType<MemberMark>().ToArray();
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NotSelectMarkItemsMessage);
            }
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void UpdateShopForSetting(bool isShow)
        {
            var aliShopSetting = (AliShopSetting)_currentShop.Setting;
            // The shop's setting object is changed in place before the save call, so the in-memory
            // value changes even if saving throws.
            aliShopSetting.AutoPrintMarkForm = isShow;
           new AccountBLL().UpdateShopForSetting(_currentShop, aliShopSetting);

        }
        private void checkBoxShow_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; an indeterminate (null) state is saved as false.
            UpdateShopForSetting(this.checkBoxShow.IsChecked == true);
        }

        private void ShowDetail_Click(object sender, RoutedEventArgs e)
        {
            // The link is only made visible when the list is non-empty, so the window receives the
            // same list that produced the count.
            var win = new JSON.GTA.ControlLibrary.ShowPrintFailedOrder(this._printFaileds);
            win.ShowDialog();
        }
    }
}
