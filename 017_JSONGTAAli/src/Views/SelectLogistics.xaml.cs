/*
 * Runs a dialog for choosing logistics companies from the full list in LogisticsBLL, with
 * select-all, invert, search and refresh actions. LogisticsViewModel copies the caller's
 * preselection into selectLogistics, and Window_Load matches those entries to rows by DisplayName
 * to preselect them. Refresh_Click saves the current selection, then hands
 * LogisticsViewModel.Refresh to ThreadProxy with RefreshCallback as its completion. Refresh merges
 * the online list into BuyerLogistics by DisplayName, and RefreshCallback reapplies the saved
 * selection. OK copies the selected rows into LogisticsList for the caller.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectLogistics.xaml 的交互逻辑
    /// </summary>
    public partial class SelectLogistics : BaseWindow
    {
        private LogisticsViewModel _viewModel;
        public SelectLogistics(IList<MemberAliLogisticsWay> logisticss)
        {
            InitializeComponent();

            this.DataContext = _viewModel = new LogisticsViewModel(logisticss);
        }

        /// <summary>
        /// Assigned only in OK_Click, so it stays null when the dialog is cancelled.
        /// </summary>
        public MemberAliLogisticsWay[] LogisticsList
        {
            get;
            private set;
        }

        #region 事件处理方法

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }
        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            ListboxLogistics.SelectAll();
        }
        private void InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            // The loop walks Items while changing SelectedItems, so the collection being
            // enumerated is never modified.
            foreach (var item in ListboxLogistics.Items)
            {
                if (ListboxLogistics.SelectedItems.Contains(item))
                {
                    ListboxLogistics.SelectedItems.Remove(item);
                }
                else
                {
                    ListboxLogistics.SelectedItems.Add(item);
                }
            }
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            LogisticsList = ListboxLogistics.SelectedItems.Cast<MemberAliLogisticsWay>().ToArray();

            this.DialogResult = true;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Window_Load(object sender, RoutedEventArgs e)
        {
            if (_viewModel.selectLogistics != null)
            {
                if (_viewModel.selectLogistics.Count > 0)
                {
                    ListboxLogistics.SelectedItems.Clear();
                    foreach (var item in _viewModel.selectLogistics)
                    {
                        // Matching is by DisplayName because the caller's objects need not be the
                        // same instances as the rows. FirstOrDefault takes the first row with that
                        // name.
                        ListboxLogistics.SelectedItems.Add(_viewModel.BuyerLogistics.FirstOrDefault(p => p.DisplayName == item.DisplayName));
                    }
                    ListboxLogistics.IsEnabled = true;
                }
            }
        }


        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // The selection is saved before refreshing because Refresh may add or remove rows.
            // With nothing selected, the earlier selectLogistics, for example from the
            // constructor, is kept.
            if (ListboxLogistics.SelectedItems != null && ListboxLogistics.SelectedItems.Count > 0)
            {
                _viewModel.selectLogistics = new List<MemberAliLogisticsWay>();
                foreach (var item in ListboxLogistics.SelectedItems)
                {
                    _viewModel.selectLogistics.Add(item as MemberAliLogisticsWay);
                }
            }
            // The wait state is set before the work starts, and RefreshCallback clears IsWaiting
            // on both the error and success paths.
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在刷新物流信息.....";
            ThreadProxy.Execute(_viewModel.Refresh, RefreshCallback, null);
        }

        private void Search_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Search();
            }
        }
        #endregion

        #region 非事件方法
        public void Search()
        {
            string search = "";
            List<int> indexlist = new List<int>();
            foreach (var item in _viewModel.BuyerLogistics)
            {
                // Every row's IsDefault is cleared first, so only rows matching the current search
                // stay flagged.
                item.IsDefault = false;
                if ((item.DisplayName.ToLower().Contains(search)) && !string.IsNullOrEmpty(search))
                {
                    item.IsDefault = true;
                    indexlist.Add(_viewModel.BuyerLogistics.IndexOf(item));
                }
            }
            if (indexlist.Count != 0)
            {
                for (int i = 0; i < indexlist.Count; i++)
                {
                    (ListboxLogistics.ItemContainerGenerator.ContainerFromIndex(indexlist[i]) as ListBoxItem).Focus();
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有找到搜索项！");
            }

        }

        /// <summary>
        /// IsWaiting is cleared before the error check so the wait state ends even when the refresh
        /// failed.
        /// </summary>
        public void RefreshCallback(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // Reselection happens only while rows are still selected. Contains skips saved entries
            // that are no longer in BuyerLogistics after the refresh.
            if (ListboxLogistics.SelectedItems.Count > 0)
            {
                ListboxLogistics.SelectedItems.Clear();
                foreach (var item in _viewModel.selectLogistics)
                {
                    if (_viewModel.BuyerLogistics.Contains(item))
                    {
                        ListboxLogistics.SelectedItems.Add(item);
                    }
                }
                ListboxLogistics.IsEnabled = true;
            }
        }

        #endregion
    }

    public class LogisticsViewModel : INotifyPropertyChanged
    {
        private System.Collections.ObjectModel.ObservableCollection<MemberAliLogisticsWay> _buyerLogistics;

        public LogisticsViewModel(IList<MemberAliLogisticsWay> logisticss)
        {
            // The ObservableCollection constructor copies the items, so Refresh adds to and
            // removes from this collection, not the BLL's list.
            this.BuyerLogistics = new System.Collections.ObjectModel.ObservableCollection<MemberAliLogisticsWay>(BLL.LogisticsBLL.EnsureInstance().AllLogisticses);
            if (logisticss != null)
            {
                // A null or empty argument leaves selectLogistics null, which Window_Load checks
                // before preselecting.
                if (logisticss.Count > 0)
                {
                    this.selectLogistics = new List<MemberAliLogisticsWay>();
                    foreach (var item in logisticss)
                    {
                        this.selectLogistics.Add(item);
                    }
                }

            }
        }

        public ObservableCollection<MemberAliLogisticsWay> BuyerLogistics
        {
            get
            {
                return _buyerLogistics;
            }
            set
            {
                if (_buyerLogistics != value)
                {
                    _buyerLogistics = value;
                    OnPropertyChanged("BuyerLogistics");
                }
            }
        }


        private bool _isWaiting;
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        public List<MemberAliLogisticsWay> selectLogistics { get; set; }

        /// <summary>
        /// Syncs the list with the online one by DisplayName in two passes: first add missing
        /// names, then remove names no longer online. For example, a list {A,B} and online {B,C}
        /// gives {A,B,C}, then {B,C}. B keeps its original instance, so a saved selection that
        /// refers to it still matches.
        /// </summary>
        public void Refresh()
        {
            List<MemberAliLogisticsWay> surplusList = BLL.LogisticsBLL.EnsureInstance().GetOnlineLogistics(AppContext.CurrentShop).ToList();
            foreach (var item in surplusList)
            {
                if (BuyerLogistics.FirstOrDefault(p => p.DisplayName == item.DisplayName) == null)
                {
                    BuyerLogistics.AddForThread(item);
                }
            }
            // ToList takes a snapshot, so removing items during the loop does not change the
            // collection being enumerated.
            foreach (var item in BuyerLogistics.ToList())
            {
                if (surplusList.FirstOrDefault(p => p.DisplayName == item.DisplayName) == null)
                {
                    BuyerLogistics.RemoveForThread(item);
                }
            }
        }
        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
