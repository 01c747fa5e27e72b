/*
 * Window that lists saved order filters for one shop type and lets the user add, edit, delete,
 * enable or mark them as often used. Each change that touches storage sets IsWaiting and
 * WaitMessage on the nested ViewModel and runs the OrderFilterRuleBLL call through
 * ThreadProxy.Execute. Every such call ends in DefaultCallBack, which clears the busy state and
 * reports errors. Editing opens one of two modal dialogs, chosen by whether the filter is a
 * combination. The list is FilterBLL.Filters, narrowed by listView_Filter to the window's shop
 * type.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// OrderFilterManage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderFilterManage : BaseWindow, IComponentConnector, IStyleConnector
    {
        /// <summary>
        /// Set once in the constructor; used both to filter the list and as the shop type given to
        /// every editor dialog.
        /// </summary>
        private ShopType ShopType { get; set; }
        private ViewModel _viewModel;
        public OrderFilterManage(ShopType shopType)
        {
            InitializeComponent();

            ShopType = shopType;

            this.DataContext = _viewModel = new ViewModel();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (!(((Hyperlink)sender).Tag is OrderFilterModel))
                return;

            var filterModel = ((Hyperlink)sender).Tag as OrderFilterModel;

            if (filterModel == null)
                return;
            // The filter's ToString result goes into the confirmation text; declining stops before
            // any busy state is set.
            if (!MessageBoxHelper.Confirm("确认删除 " + filterModel + " 快捷搜索?"))
                return;

            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在删除，请稍后...";
            ThreadProxy.Execute(_viewModel.FilterBLL.DeleteFilterFile, filterModel, DefaultCallBack);
        }
        /// <summary>
        /// Shared completion handler that clears the busy state first. It shows the exception
        /// message if there was one and, separately, a generic failure message when the result is a
        /// bool false, so a result that is not a bool never triggers the second message.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            if (result.Result is bool && (bool)result.Result != true)
            {
                MessageBoxHelper.ShowMessage("操作失败，请重试！");
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            var filterModel = ((Hyperlink)sender).Tag as OrderFilterModel;
            // Plain filters open OrderFilterEdit and combinations open OrderFilterCombinedEdit;
            // both are modal, so this handler returns only after the dialog closes.
            if (!filterModel.IsCombination)
            {
                OrderFilterEdit editorWindow = new OrderFilterEdit(ShopType, filterModel);
                editorWindow.ShowDialog();
                return;
            }

            OrderFilterCombinedEdit combinedEditor = new OrderFilterCombinedEdit(ShopType, filterModel);
            combinedEditor.ShowDialog();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            OrderFilterEdit editorWindow = new OrderFilterEdit(ShopType);
            editorWindow.ShowDialog();
        }

        private void AddrFilterCombined_Click(object sender, RoutedEventArgs e)
        {
            // Passes null where Update_Click passes the selected filter.
            OrderFilterCombinedEdit combinedEditor = new OrderFilterCombinedEdit(ShopType, null);
            combinedEditor.ShowDialog();
        }


        private void IsShow_Click(object sender, RoutedEventArgs e)
        {
            if (!(((Hyperlink)sender).Tag is OrderFilterModel))
                return;

            var filterModel = ((Hyperlink)sender).Tag as OrderFilterModel;
            if (filterModel == null)
                return;

            // The flag is flipped on the model object itself, and SetEnable then runs on the
            // background thread with that same object.
            filterModel.IsEnable = !filterModel.IsEnable;
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在保存设置，请稍后...";
            ThreadProxy.Execute(_viewModel.FilterBLL.SetEnable, filterModel, DefaultCallBack);
        }

        private void Isoftened_Click(object sender, RoutedEventArgs e)
        {
            if (!(((Button)sender).CommandParameter is OrderFilterModel))
                return;

            var filterModel = ((Button)sender).CommandParameter as OrderFilterModel;
            if (filterModel == null)
                return;

            // Same pattern as IsShow_Click, except that the model comes from the button's
            // CommandParameter and IsOftened is persisted by SetOftened.
            filterModel.IsOftened = !filterModel.IsOftened;
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在保存设置，请稍后...";
            ThreadProxy.Execute(_viewModel.FilterBLL.SetOftened, filterModel, DefaultCallBack);
        }
        private void List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks whose original source ControlExpand.TryFindElement reports as a
            // TextBox are ignored, so they do not open an editor.
            if (ControlExpand.TryFindElement<TextBox>(e.OriginalSource as DependencyObject))
                return;

            var filterModel = (((ListBoxItem)sender).Content as OrderFilterModel);
            if (!filterModel.IsCombination)
            {
                OrderFilterEdit editor = new OrderFilterEdit(ShopType, filterModel);
                editor.ShowDialog();
                return;
            }

            OrderFilterCombinedEdit combinedEditor = new OrderFilterCombinedEdit(ShopType, filterModel);
            combinedEditor.ShowDialog();
        }

        private void listView_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item != null)
            {
                var filterModel = e.Item as OrderFilterModel;
                // A row is accepted only when it is a non-empty filter of this window's shop type;
                // null items and filters of every other shop type are rejected.
                if (!filterModel.IsEmpty && filterModel.ShopType == ShopType)
                {
                    e.Accepted = true;
                    return;
                }
            }
            e.Accepted = false;
        }

        #region ViewModel
        public class ViewModel : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public OrderFilterRuleBLL FilterBLL { get; private set; }

            public ViewModel()
            {
                // One BLL instance is created per view model, and it holds the Filters collection
                // the window lists.
                FilterBLL = OrderFilterRuleBLL.CreateInstances();
            }
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            private bool _isWaiting;
            public bool IsWaiting
            {
                get { return _isWaiting; }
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
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            public bool RefreshList()
            {
                var list = FilterBLL.GetFilterDatas();
                // Replaces Filters with a new collection built from GetFilterDatas rather than
                // updating the old one. The result is always true, so a failure reaches the caller
                // only as an exception.
                FilterBLL.Filters = new System.Collections.ObjectModel.ObservableCollection<OrderFilterModel>(list);
                return true;
            }
        }
        #endregion

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            _viewModel.WaitMessage = "正在加载数据，请稍后...";
            // RefreshList runs on the ThreadProxy worker, and DefaultCallBack clears the busy
            // state afterwards.
            ThreadProxy.Execute(_viewModel.RefreshList, DefaultCallBack);
        }
    }
}
