/*
 * A WPF dialog for choosing logistics items by moving entries between an available collection
 * (Datas) and a selected collection (SelectDatas), both held by the view model below. Buttons and
 * double-clicks move items one way or the other, and a search box filters the available view by
 * name. The static ShowDialog creates the window, shows it modally and returns either the selected
 * list or a snapshot taken when the window was built. Moves change the caller's collections in
 * place, which is why the snapshot exists.
 */
using JSON.GTA.Logistics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SmtThridShowHideConfig.xaml 的交互逻辑
    /// </summary>
    public partial class SmtThridShowHideConfig : BaseWindow
    {
        public bool IsSearch =false;
        private SmtThridShowHideConfigViewModels viewModel;

        /// <summary>
        /// Static, so each new window replaces the snapshot left by the one before. ShowDialog
        /// returns it on cancel to give back the selected set as it stood at construction.
        /// </summary>
        private static ObservableCollection<SmtThridLogisticsConfigItem> _initSelectDatas;

        public SmtThridShowHideConfig(ObservableCollection<SmtThridLogisticsConfigItem> datas, ObservableCollection<SmtThridLogisticsConfigItem> selecteItems)
        {
            InitializeComponent();

            // The view model keeps references to the caller's collections rather than copies, so
            // every move below changes them directly.
            viewModel = new SmtThridShowHideConfigViewModels(datas, selecteItems);
            // Copies the items one by one because selecteItems is later changed in place by the
            // moves.
            _initSelectDatas = new ObservableCollection<SmtThridLogisticsConfigItem>();
            foreach (var item in selecteItems)
            {
                _initSelectDatas.Add(item);
            }

            DataContext = viewModel;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Filter for the DatasCollection view, run again on each Refresh. With an empty search it
        /// hides only the placeholder entry that has the literal text shown. Otherwise it keeps
        /// items whose lower-cased Name contains the lower-cased, trimmed text, for example "abc"
        /// matches "ABC Express".
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var filter = txtSearch.Text.ToLower().Trim();
            if (string.IsNullOrEmpty(filter))
            {
                e.Accepted = e.Item?.ToString() != "请选择";
                return;
            }

            if (e.Item is SmtThridLogisticsConfigItem item)
            {
                // Items already selected in listBox stay visible even if they don't match, so a
                // search can't hide the current selection.
                e.Accepted = item.Name.ToLower().Contains(filter) || listBox.SelectedItems.Contains(e.Item);
            }
        }

        /// <summary>
        ///  双击移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItemAll_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // If the item is null, RightRemove does nothing, because Contains and Remove on null
            // both fail.
            var item = (sender as ListBoxItem).DataContext as SmtThridLogisticsConfigItem;
            RightRemove(item);
        }

        private void RightRemove_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.CheckIsSelected())
            {
                // GetSelectItems returns a copied array, because moving items changes the
                // collections behind SelectedItems while they would still be enumerated.
                RightRemoves(GetSelectItems(listBox));
            }
            
        }

        private void RightRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            // ToArray takes a snapshot, because RightRemove removes from Datas during the loop and
            // an ObservableCollection throws if it is changed while enumerated.
            RightRemoves(viewModel.Datas.ToArray());
        }

        private void LeftRemove_Click(object sender, RoutedEventArgs e)
        {
            if (listbox1.CheckIsSelected())
            {
                LeftRemoves(GetSelectItems(listbox1));
            }
            
        }

        private void LeftRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            LeftRemoves(viewModel.SelectDatas.ToArray());
        }

        /// <summary>
        /// Uses "as", so an entry of another type becomes a null element, and the move methods skip
        /// it.
        /// </summary>
        private SmtThridLogisticsConfigItem[] GetSelectItems(ListBox lb)
        {
            List<SmtThridLogisticsConfigItem> items = new List<SmtThridLogisticsConfigItem>();
            foreach (var item in lb.SelectedItems)
            {
                items.Add(item as SmtThridLogisticsConfigItem);
            }
            return items.ToArray();

        }

        private void RightRemoves(SmtThridLogisticsConfigItem[] items)
        {
            foreach (var item in items)
            {
                RightRemove(item);
            }
        }

        /// <summary>
        /// Moves one item from Datas to SelectDatas. If SelectDatas already holds it, a message is
        /// shown for each such item. It is added only when Remove succeeds, so an item not in Datas
        /// is never added.
        /// </summary>
        private void RightRemove(SmtThridLogisticsConfigItem item)
        {
            if (!viewModel.SelectDatas.Contains(item))
            {
                var result = viewModel.Datas.Remove(item);
                if (result)
                {
                    viewModel.SelectDatas.Add(item);
                }
            }
            else
            {
                MessageBoxHelper.ShowDialogMessage("物流已存在！", null);
            }
        }

        private void LeftRemoves(SmtThridLogisticsConfigItem[] items)
        {
            foreach (var item in items)
            {
                LeftRemove(item);
            }
        }

        /// <summary>
        /// Mirror of RightRemove: moves one item from SelectDatas back to Datas, or shows the same
        /// message if Datas already holds it.
        /// </summary>
        private void LeftRemove(SmtThridLogisticsConfigItem item)
        {
            if (!viewModel.Datas.Contains(item))
            {
                if (viewModel.SelectDatas.Remove(item))
                {
                    viewModel.Datas.Add(item);
                }
            }
            else
            {
                MessageBoxHelper.ShowDialogMessage("物流已存在！", null);
            }
        }

        /// <summary>
        /// 双击移除物流
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItemCommon_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Unlike LeftRemove, this has no duplicate check. It adds to Datas whenever the
            // removal from SelectDatas succeeds.
            var item = (sender as ListBoxItem).DataContext as SmtThridLogisticsConfigItem;
            if (item != null && viewModel.SelectDatas.Remove(item))
            {
                viewModel.Datas.Add(item);
            }
        }

        /// <summary>
        /// 弹出窗口
        /// </summary>
        /// <param name="title">窗口标题</param>
        /// <param name="datas">原始物流</param>
        /// <param name="selecteItems">已选物流</param>
        /// <param name="window">父窗口</param>
        /// <returns></returns>
        public static List<SmtThridLogisticsConfigItem> ShowDialog(string title, ObservableCollection<SmtThridLogisticsConfigItem> datas, ObservableCollection<SmtThridLogisticsConfigItem> selecteItems, Window window)
        {
            if (Application.Current.IsUIThread())
            {
                // Owner is set to the owner of the given window, not to the window itself.
                var mwin = new SmtThridShowHideConfig(datas, selecteItems) { Owner = window.Owner };
                if (mwin.ShowDialog() == true)
                {
                    // On OK, returns a new list built from whatever listbox1 displays, keeping
                    // only items of the logistics type.
                    return mwin.listbox1.ItemsSource.OfType<SmtThridLogisticsConfigItem>()?.ToList();
                }
                else
                {
                    // On cancel or close, returns the construction-time snapshot. The caller's
                    // selecteItems may still differ from it because of moves made in the dialog.
                    return _initSelectDatas.ToList();
                }
            }
            else
            {
                // Otherwise it calls itself through the dispatcher, so the window is built and
                // shown by the dispatcher's thread, and the result is cast back to a list.
                return (List<SmtThridLogisticsConfigItem>)Application.Current.Dispatcher.Invoke(new Func<string, ObservableCollection<SmtThridLogisticsConfigItem>, ObservableCollection<SmtThridLogisticsConfigItem>, Window, List<SmtThridLogisticsConfigItem>>(ShowDialog), title, datas, selecteItems, window);
            }

        }


        public void RefreshLogisticCollection()
        {
            // FindResource throws if no DatasCollection resource is found. The null checks only
            // cover a missing view.
            var collectionViewSource = (CollectionViewSource)FindResource("DatasCollection");
            collectionViewSource?.View?.Refresh();
        }

        /// <summary>
        /// Sets IsSearch and re-runs the filter over the available items.
        /// </summary>
        private void Search()
        {
            IsSearch = true;
            RefreshLogisticCollection();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Searches on every keystroke, so results update as the user types. The Enter handlers
        /// below trigger the same refresh again.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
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

        private void Button_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Search();
            }
        }
    }

    /// <summary>
    /// Holds the two collections the window binds to. Each setter raises PropertyChanged only when
    /// a different collection reference is assigned. Adding or removing items is reported by the
    /// ObservableCollection itself.
    /// </summary>
    internal class SmtThridShowHideConfigViewModels : INotifyPropertyChanged
    {
        public SmtThridShowHideConfigViewModels(ObservableCollection<SmtThridLogisticsConfigItem> datas, ObservableCollection<SmtThridLogisticsConfigItem> selectDatas)
        {
            Datas = datas;
            SelectDatas = selectDatas;
        }

        private ObservableCollection<SmtThridLogisticsConfigItem> _selectDatas;
        public ObservableCollection<SmtThridLogisticsConfigItem> SelectDatas
        {
            get { return _selectDatas; }
            set
            {
                // A reference comparison, so assigning the same collection again raises no
                // notification.
                if (_selectDatas != value)
                {
                    _selectDatas = value;
                    OnPropertyChanged("SelectDatas");
                }
            }
        }

        /// <summary>
        /// 通知绑定方
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }


        private ObservableCollection<SmtThridLogisticsConfigItem> _datas;
        public ObservableCollection<SmtThridLogisticsConfigItem> Datas
        {
            get { return _datas; }
            set
            {

                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("Datas");
                }
            }
        }
    }
}
