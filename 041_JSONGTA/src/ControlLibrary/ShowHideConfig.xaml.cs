/*
 * Selection dialog that lets the user pick any number of items from a list, narrowed by search
 * text or to the current selection. The static ShowDialog<T> builds the window, preselects the
 * given items, sets a ShowHideConfigViewModels<T> as DataContext and returns the choice on OK.
 * Searching, typing, Enter and the check box all refresh the DatasCollection view. The refresh
 * re-runs CollectionViewSource_Filter for every item, and that filter reads the search text, the
 * check box and the list box selection.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;
using WlbDomesticLogistics = JSON.GTA.Ali.Entity.Warehouse.WlbDomesticLogistics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ShowHideConfig.xaml 的交互逻辑
    /// </summary>
    public partial class ShowHideConfig :BaseWindow
    {
        /// <summary>
        /// 默认全部加载
        /// </summary>
        public bool IsSearch = false;
        public ShowHideConfig()
        {
            this.InitializeComponent();
        }
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.listBox.SelectAll();
        }

        /// <summary>
        /// Flips every item in ItemsSource: unselected ones are added to the selection and selected
        /// ones removed, so with A selected among A, B and C the result is B and C.
        /// </summary>
        private void Inverse_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in listBox.ItemsSource)
            {
                if (!listBox.SelectedItems.Contains(item))
                {
                    listBox.SelectedItems.Add(item);
                }
                else
                {
                    listBox.SelectedItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal window; true is what makes ShowDialog&lt;T&gt;
        /// return the selection.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Decides per item whether it shows, checking in order. The 'selected only' check box wins
        /// over everything, and an empty search hides just the '请选择' entry. Otherwise each known
        /// type is matched on its own text, and already selected items are kept.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Lower-cased and trimmed once here; the branches that compare in upper case convert
            // it again.
            string searchText = this.txtSearch.Text.ToLower().Trim();
            if (this.checkBox.IsChecked == true)
            {
                e.Accepted = this.listBox.SelectedItems.Contains(e.Item);
                return;
            }

            // With no search text, every item except the '请选择' placeholder passes.
            if (string.IsNullOrEmpty(searchText))
            {
                e.Accepted = e.Item?.ToString() != "请选择";
                return;
            }

            // Neither the string branch nor the enum branch returns, so those items also reach the
            // final else below, which sets Accepted again from ToString and the selection.
            if (e.Item is string)
            {
                string text = e.Item as string;
                e.Accepted = text.ToLower().Contains(searchText) || this.listBox.SelectedItems.Contains(text);
            }
            else if (e.Item.GetType().IsEnum)
            {
                // Enums are matched by their display name, e.g. a value displayed as 'Express'
                // passes for the search text 'exp'.
                string str1 = DisplayHelper.GetDisplayName((System.Enum)e.Item);
                e.Accepted = str1.ToString().ToLower().Contains(searchText) || this.listBox.SelectedItems.Contains(str1);
            }
            if (e.Item != null && e.Item is LogisticsConfigItem)
            {
                var logistcsItem = e.Item as LogisticsConfigItem;
                e.Accepted = logistcsItem.Name.ToLower().Contains(searchText) || listBox.SelectedItems.Contains(logistcsItem);
                return;
            }
            if (e.Item != null && e.Item is OnlineLogisticsService)
            {
                var logistic = e.Item as OnlineLogisticsService;
                e.Accepted = logistic.ToString().ToLower().Contains(searchText) || listBox.SelectedItems.Contains(logistic);
                return;
            }
            if (e.Item != null && e.Item is AliProductAttributeValue2)
            {
                var value = e.Item as AliProductAttributeValue2;
                e.Accepted = e.Item.ToString() != "请选择" && (value.ToString().ToLower().Contains(searchText)
                    || listBox.SelectedItems.Contains(value));
                return;
            }

            if (e.Item != null && e.Item is MemberAliLogisticsWay)
            {
                var item = e.Item as MemberAliLogisticsWay;
                e.Accepted = item.ToString().ToLower().Contains(searchText) || listBox.SelectedItems.Contains(item);
                return;
            }
            // Compared in upper case on both sides, so 'sf' and 'SF' match alike.
            if (e.Item is WlbDomesticLogistics)
            {
                var logistic = e.Item as WlbDomesticLogistics;
                e.Accepted = logistic.Name.ToUpper().Trim().Contains(searchText.ToUpper().Trim()) || this.listBox.SelectedItems.Contains(logistic);
                return;
            }
            if (e.Item is GtaTemplateInfo)
            {
                GtaTemplateInfo info = e.Item as GtaTemplateInfo;
                e.Accepted = info.Name.ToUpper().Trim().Contains(searchText.ToUpper().Trim()) || this.listBox.SelectedItems.Contains(info);
                return;
            }
            else
            {
                // Fallback for any other type: matches on ToString in upper case, or keeps the
                // item if it is selected.
                string text = e.Item.ToString();
                e.Accepted = text.ToUpper().Trim().Contains(searchText.ToUpper().Trim()) || listBox.SelectedItems.Contains(e.Item);
            }
        }
        /// <summary>
        /// Refreshing the view makes WPF run the Filter handler again for every item; the ?. guards
        /// a source whose View is not yet created.
        /// </summary>
        public void RefreshLogisticCollection()
        {
            ((CollectionViewSource)this.FindResource((object)"DatasCollection"))?.View?.Refresh();
        }
        void Search()
        {
            IsSearch = true;
            this.RefreshLogisticCollection();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Runs the search on every text change, so the list narrows while typing.
        /// </summary>
        private void txtSearch_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            Search();
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Search();
            }
        }

        /// <summary>
        /// Toggling 'selected only' changes the filter result without any new text, so the view is
        /// refreshed here.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.RefreshLogisticCollection();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.RefreshLogisticCollection();
        }

        private void Button_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Search();
            }
        }

        /// <summary>
        /// Returns the selected items of type T when the user presses OK, or null when the dialog
        /// is cancelled or closed. Called off the UI thread, it re-enters itself through
        /// Application.Current.Dispatcher.Invoke with the same arguments and returns that result.
        /// </summary>
        public static List<T> ShowDialog<T>(string title, ObservableCollection<T> datas, ObservableCollection<T> selecteItems, Window window, bool isShow = false)
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                // The owner is the passed window's own Owner, not the window itself, so window is
                // dereferenced and must not be null.
                ShowHideConfig showHideConfig = new ShowHideConfig
                {
                    Title = title,
                    Owner = window.Owner
                };
                // Preselection goes straight into SelectedItems; a null or empty list leaves
                // nothing selected.
                if (selecteItems != null && selecteItems.Count > 0)
                {
                    showHideConfig.listBox.SelectedItems.Clear();
                    foreach (T selecteItem in selecteItems)
                    {
                        showHideConfig.listBox.SelectedItems.Add(selecteItem);
                    }
                    showHideConfig.listBox.IsEnabled = true;
                }
                ShowHideConfigViewModels<T> viewModels = new ShowHideConfigViewModels<T>(datas,isShow);
                showHideConfig.DataContext = viewModels;
                bool? dialogResult;
                // True only when DialogResult is true; false and null (window closed) both count
                // as cancel.
                bool flag = (dialogResult = showHideConfig.ShowDialog()).GetValueOrDefault() && dialogResult.HasValue;
                if (flag)
                {
                    // OfType<T> drops any selected entry that is not a T.
                    return showHideConfig.listBox.SelectedItems.OfType<T>().ToList();
                }
                return (List<T>)null;
            }

            return (List<T>)Application.Current.Dispatcher.Invoke(new Func<string, ObservableCollection<T>,
                ObservableCollection<T>, Window, bool, List<T>>(ShowDialog<T>), title, datas, selecteItems, window, isShow);
        }
    }
}
