/*
 * A WPF dialog that creates or edits one order filter item. The constructor wraps the passed item
 * in a view model and binds it as the DataContext. It then titles the window as add or edit,
 * depending on whether the item already carries filter JSON. The button handlers change the view
 * model's lists (logistics ways, countries, free-text values, product properties and marks),
 * mostly by opening another dialog and taking its result, or by clearing a list after
 * confirmation. Ok_Click asks the view model to gather its values, serializes them and exposes a
 * new OrderFilterItem through FilterItem before closing with DialogResult true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// EditFilterItem.xaml 的交互逻辑
    /// </summary>
    public partial class EditFilterItem
    {
        /// <summary>
        /// Set only by Ok_Click, so it stays null until the user confirms; callers should read it
        /// after ShowDialog returns true.
        /// </summary>
        public OrderFilterItem FilterItem { get; private set; }
        private readonly EditFilterItemViewModel _viewModel;
        /// <summary>
        /// Initializes a new instance of the <see cref="EditFilterItem"/> class.
        /// </summary>
        /// <param name="filterItem">The filter item.</param>
        public EditFilterItem(OrderFilterItem filterItem)
        {
            InitializeComponent();
            // The same instance is kept in _viewModel so the handlers can change the lists that
            // the bindings display.
            DataContext = _viewModel = new EditFilterItemViewModel(filterItem);
            // An item without filter JSON counts as new: for a field whose display name is X, the
            // title becomes "新增X" (add), otherwise "编辑X" (edit).
            if (string.IsNullOrEmpty(filterItem.FilterJson))
            {
                Title = "新增" + filterItem.FilterField.GetDisplayName();
            }
            else
            {
                Title = "编辑" + filterItem.FilterField.GetDisplayName();
            }
        }

        private void AddLogistics_click(object sender, RoutedEventArgs e)
        {
            // Copies every logistics way from the shared LogisticsBLL instance into a new
            // collection that serves as the selection source.
            var data = new
            ObservableCollection<MemberAliLogisticsWay>(LogisticsBLL.EnsureInstance().AllLogisticses);
            var winSelect =
                ShowHideConfig.ShowDialog("选择发货物流", data, _viewModel.SelectLogistics, GetWindow(this), false);
            // A null result leaves the current selection untouched; otherwise the selection is
            // replaced by a new collection, not merged with the old one.
            if (winSelect != null)
            {
                _viewModel.SelectLogistics = new ObservableCollection<MemberAliLogisticsWay>(winSelect);
            }
        }

        private void RmoveAllLogistics_click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm("确定移除所有物流?")) return;
            _viewModel.SelectLogistics.Clear();
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Shared row-delete handler: the button's CommandTarget is the ItemsControl and its
            // CommandParameter is the row, which is removed from the IList behind ItemsSource.
            var btn = (Button)sender;
            ((btn.CommandTarget as ItemsControl).ItemsSource as System.Collections.IList).Remove(btn.CommandParameter);
        }

        private void AddCountry_Click(object sender, RoutedEventArgs e)
        {
            var countryWindow = new SelectCountry(_viewModel.FilterCountries);
            // Only a true dialog result replaces the country list.
            if (countryWindow.ShowDialog() == true)
            {
                _viewModel.FilterCountries = new ObservableCollection<CountryCode>(countryWindow.CountryList);
            }
        }

        private void RmoveAllCountry_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm("确定移除所有国家？")) return;
            _viewModel.FilterCountries.Clear();
        }

        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            // Existing values are joined one per line, so the user edits the whole list in one
            // text box.
            var content = string.Join(Environment.NewLine, _viewModel.MultiSelectListByString);
            if (InputDialog.ShowInputDialog("请输入" + _viewModel.FilterType.GetDisplayName() + "(每个单独一行)", true, ref content))
            {
                // Splitting on both CR and LF with RemoveEmptyEntries handles "\r\n" without
                // leaving empty entries; "a\r\nb\r\na" yields a, b, a, and the Contains check
                // keeps a only once.
                var lines = content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _viewModel.MultiSelectListByString.Clear();
                foreach (var s in lines)
                {
                    if (!_viewModel.MultiSelectListByString.Contains(s))
                        _viewModel.MultiSelectListByString.Add(s);
                }
            }
        }

        private void RemoveAllItem_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm("确定移除所有" + _viewModel.FilterType.GetDisplayName() + "？"))
                return;
            _viewModel.MultiSelectListByString.Clear();
        }

        private void AddProperty_Click(object sender, RoutedEventArgs e)
        {
            // Each property collection is joined using its string form, one per line.
            var content = string.Join(Environment.NewLine, _viewModel.ProductPropertyList);
            if (InputDialog.ShowInputDialog("请输入产品属性(例如：属性名1:属性值1;属性名2:属性值2，每个单独一行)", true, ref content))
            {
                var lines = content.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                _viewModel.ProductPropertyList.Clear();
                foreach (var s in lines)
                {
                    OrderProductPropertyCollection property;
                    // Lines that TryCreate rejects are dropped silently, so the list holds only
                    // lines that parse.
                    if (OrderProductPropertyCollection.TryCreate(s, out property))
                        _viewModel.ProductPropertyList.Add(property);
                }
            }
        }

        private void RmoveAllProperty_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm("确定移除所有产品属性？")) return;
            _viewModel.ProductPropertyList.Clear();
        }

        private void AddMarks_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SelectMarks(AppContext.CurrentShop, true, false, null) { Owner = this, Title = "请选择将要筛选的标记" };
            if (dialog.ShowDialog() == true)
            {
                var selectMarks = dialog.GetSelectedMarks();
                foreach (var mark in selectMarks)
                {
                    // Marks already present with the same SeqId are skipped, so selecting them
                    // again adds no duplicates; unlike countries, the new marks are merged into
                    // the existing list.
                    if (_viewModel.MarkList.Contains(m => m.SeqId == mark.SeqId)) continue;
                    _viewModel.MarkList.Add(mark);
                }
            }
        }

        private void RmoveAllMarks_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBoxHelper.Confirm("确定移除所有标记？")) return;
            _viewModel.MarkList.Clear();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // With no filter object on the view model, the button does nothing and the window
            // stays open.
            if (_viewModel.FilterItem != null)
            {
                _viewModel.GetValue();
                var jsonString = string.Empty;
                // When the filter's string form is empty, FilterJson is stored as an empty string,
                // which the constructor treats as a new item the next time.
                if (!string.IsNullOrEmpty(_viewModel.FilterItem.ToString()))
                    jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(_viewModel.FilterItem);
                var item = new OrderFilterItem
                {
                    FilterField = _viewModel.FilterType,
                    FilterJson = jsonString
                };
                FilterItem = item;
                // Setting DialogResult closes the dialog and makes ShowDialog return true.
                DialogResult = true;
            }
        }
    }
}
