/*
 * Code-behind for a WPF window that creates a new order filter or edits an existing one. The
 * constructor builds an OrderFilterViewModels from the optional filter, makes it the DataContext
 * and copies its saved choices into the status list box and the checkbox pairs. The list box
 * selection and the checkboxes are set and read here by hand. The add and remove handlers change
 * the view model's collections through dialogs. Save_Click copies the list box selection into the
 * view model before it asks the view model to persist, and Delete_Click removes the filter's file.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Entity.Filter;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// OrderFilterManager.xaml 的交互逻辑
    /// </summary>
    public partial class OrderFilterManager : BaseWindow
    {
        /// <summary>
        /// Shared by every handler and also used as the DataContext, so bindings and the
        /// code-behind change the same state.
        /// </summary>
        private OrderFilterViewModels _viewModels;

        public OrderFilterManager(OrderFilterConditions filter = null)
        {
            InitializeComponent();
            // Only these four states can be chosen. Save_Click reads the user's selection from
            // this list box, not from a binding.
            this.listBox.ItemsSource = new WishOrderOnlineState[] { WishOrderOnlineState.NotPulled, WishOrderOnlineState.NotCancelled, WishOrderOnlineState.NotShipped, WishOrderOnlineState.NotDelivered };
            // The view model must exist before the block below reads its OrderStatus and its
            // flags.
            this.DataContext = _viewModels = new OrderFilterViewModels(filter);
            if (filter != null)
            {
                // The delete button is shown only when an existing filter was passed in.
                delete.Visibility = Visibility.Visible;
                //初始化订单状态
                if (_viewModels.OrderStatus != null && _viewModels.OrderStatus.Length > 0)
                {
                    // The selection is cleared first so that only the stored states end up
                    // selected.
                    this.listBox.SelectedItems.Clear();
                    foreach (var item in _viewModels.OrderStatus)
                    {
                        this.listBox.SelectedItems.Add(item);
                    }
                    this.listBox.IsEnabled = true;
                }
                //初始化是否WISH EXPRESS
                if (_viewModels.IsWishExpressF) { this.isWishExpressFalse.IsChecked = true; }
                // Each checkbox is set from its own flag. Handlers such as
                // isWishExpressFalse_Click keep each pair exclusive after that.
                if (_viewModels.IsWishExpressT) { this.isWishExpressTrue.IsChecked = true; }
                //初始化是否国内高级物流
                if (_viewModels.IsAdvancedLogisticsF) { this.isAdvancedLogisticsFalse.IsChecked = true; }
                if (_viewModels.IsAdvancedLogisticsT) { this.isAdvancedLogisticsTrue.IsChecked = true; }
            }
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // CommandTarget must be an ItemsControl whose ItemsSource implements IList, and
            // CommandParameter is the item to remove. The casts throw if either does not hold.
            var btn = ((Button)sender);
            ((btn.CommandTarget as ItemsControl).ItemsSource as System.Collections.IList).Remove(btn.CommandParameter);
        }

        private void AddCountry_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts with the current countries. On OK the whole collection is replaced
            // with the dialog's list instead of being changed in place.
            var selectCountry = new SelectCountry(_viewModels.FilterCountries);
            if (selectCountry.ShowDialog() == true)
            {
                _viewModels.FilterCountries = new System.Collections.ObjectModel.ObservableCollection<JSON.GTA.Entity.CountryCode>(selectCountry.CountryList);
            }
        }

        private void RmoveAllCountry_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有国家？"))
            {
                // FilterCountries is checked for null here. The other collections are cleared
                // without that check.
                if (_viewModels.FilterCountries != null)
                    _viewModels.FilterCountries.Clear();
            }
        }

        private void AddSkuCode_Click(object sender, RoutedEventArgs e)
        {
            string value = string.Empty;
            if (JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog("请输入商家编码(每个单独一行)", true, ref value))
            {
                // Splitting on both CR and LF with RemoveEmptyEntries drops the empty pieces
                // between "\r\n". For example, "A\r\nB\r\n\r\nA" gives A, B, A, and the Contains
                // check keeps the list free of duplicates, so only A and B are added.
                string[] values = value.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in values)
                {
                    if (!_viewModels.ProductSkuCodeList.Contains(item)) _viewModels.ProductSkuCodeList.Add(item);
                }
            }
        }

        private void RemoveAllSkuCode_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有商家编码？"))
            {
                _viewModels.ProductSkuCodeList.Clear();
            }
        }

        private void AddProperty_Click(object sender, RoutedEventArgs e)
        {
            string value = string.Empty;
            if (JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog("请输入产品属性(例如：属性名1:属性值1;属性名2:属性值2，每个单独一行)", true, ref value))
            {
                string[] values = value.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in values)
                {
                    OrderProductPropertyCollection itemResult;
                    // Lines that TryCreate rejects are skipped without a message. A duplicate is
                    // found through Compare, not through reference equality.
                    if (OrderProductPropertyCollection.TryCreate(item, out itemResult) && !_viewModels.ProductPropertyList.Contains(i => i.Compare(itemResult)))
                    {
                        _viewModels.ProductPropertyList.Add(itemResult);                       
                    }
                }
            }
        }

        private void RmoveAllProperty_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有产品属性？"))
            {
                _viewModels.ProductPropertyList.Clear();
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A non-empty Error from the view model blocks saving and is shown to the user
                // instead.
                if (string.IsNullOrWhiteSpace(_viewModels.Error))
                {
                    // The selected states are copied into the view model only here, just before
                    // persisting.
                    _viewModels.OrderStatus = this.listBox.SelectedItems.Cast<WishOrderOnlineState>().ToArray();
                    // The window closes only when the save reports success. Otherwise it stays
                    // open with the user's edits.
                    if (_viewModels.SaveOrEditorFilterFile())
                    {
                        this.Close();
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(string.Join(Environment.NewLine, _viewModels.Error));
                }
            }
            catch(Exception ex)
            {
                // Any exception during save is shown as a message and the window stays open.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm($"确定删除 <b>{_viewModels.FileName}</b> "))
            {                
                // The window closes after the delete call whatever that call did.
                _viewModels.DeleteFilterFile();               
                this.Close();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void AddMarks_Click(object sender, RoutedEventArgs e)
        {
            // Owner makes the mark dialog modal to this window.
            var selectMarks = new SelectMarks(true) { Owner = this, Title = "请选择将要筛选的标记" };
            if (selectMarks.ShowDialog() == true)
            {
                MemberMark[] sms = selectMarks.GetSelectedMarks();
                foreach (var item in sms)
                {
                    // Marks count as duplicates when their SeqId matches, so the same mark picked
                    // twice is added once.
                    if (!_viewModels.MarkList.Contains(m => m.SeqId == item.SeqId))
                    {
                        _viewModels.MarkList.Add(item);
                    }
                }
            }
        }

        private void RmoveAllMarks_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm("确定移除所有标记？"))
            {
                _viewModels.MarkList.Clear();
            }
        }

        /// <summary>
        /// In each checkbox pair, checking one box sets its flag and clears the other flag and box.
        /// Unchecking a box clears only its own flag, so both flags can end up false.
        /// </summary>
        private void isWishExpressFalse_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && ((CheckBox)sender).IsChecked == true)
            {
                _viewModels.IsWishExpressF = true;
                _viewModels.IsWishExpressT = false;
                isWishExpressTrue.IsChecked = false;
            }
            else
            {
                _viewModels.IsWishExpressF = false;
            }
        }

        private void isWishExpressTrue_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && ((CheckBox)sender).IsChecked == true)
            {
                _viewModels.IsWishExpressT = true;
                _viewModels.IsWishExpressF = false;
                isWishExpressFalse.IsChecked = false;
            }
            else
            {
                _viewModels.IsWishExpressT = false;
            }
        }

        /// <summary>
        /// This follows the same exclusive-pair rule as the Wish Express handlers, here for the
        /// advanced logistics flags.
        /// </summary>
        private void isAdvancedLogisticsTrue_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox && ((CheckBox)sender).IsChecked == true)
            {
                _viewModels.IsAdvancedLogisticsT = true;
                _viewModels.IsAdvancedLogisticsF = false;
                isAdvancedLogisticsFalse.IsChecked = false;
            }
            else
            {
                _viewModels.IsAdvancedLogisticsT = false;
            }
        }

        private void isAdvancedLogisticsFalse_Click(object sender, RoutedEventArgs e)
        {
            // The `is` test guards the cast. A sender that is not a CheckBox takes the else branch
            // and clears the flag.
            if (sender is CheckBox && ((CheckBox)sender).IsChecked == true)
            {
                _viewModels.IsAdvancedLogisticsF = true;
                _viewModels.IsAdvancedLogisticsT = false;
                isAdvancedLogisticsTrue.IsChecked = false;
            }
            else
            {
                _viewModels.IsAdvancedLogisticsF = false;
            }
        }
       
    }
}
