/*
 * A WPF dialog that creates or edits an order filter for one shop type, backed by a private view
 * model set as its DataContext. When an existing filter is passed, its values are copied in at
 * once and then reloaded by id on a background call through ThreadProxy, with the result applied
 * in the callback. Ok checks the view model's IDataErrorInfo error, saves on a background call and
 * sets DialogResult to true on success; Cancel sets it to false. IsWaiting and WaitMessage mark
 * the busy state while background work runs.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// OrderFilterEdit.xaml 的交互逻辑
    /// </summary>
    public partial class OrderFilterEdit : BaseWindow
    {
        private readonly ViewModel _viewModel;
        public OrderFilterEdit(ShopType shopType, OrderFilterModel orderFilter = null)
        {
            InitializeComponent();
            // The view model is also kept in a field so the click handlers and callbacks use the
            // same instance the bindings read.
            this.DataContext = _viewModel = new ViewModel(orderFilter, shopType);

            if (orderFilter != null)
            {
                // IsWaiting is cleared as the first step of the callback, so the busy state ends
                // whether the load succeeded or failed.
                _viewModel.IsWaiting = true;
                ThreadProxy.Execute(() =>
                {
                    return _viewModel.FilterBLL.GetFilterById(orderFilter);
                }, result =>
                {
                    _viewModel.IsWaiting = false;
                    if (result.HasError)
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    // When no result comes back, which includes after an error, stackPanel and
                    // txtDelete are shown, and the values copied in the constructor stay in place.
                    if (result.Result != null)
                    {
                        var orderFilterResult = result.Result as OrderFilterModel;
                        _viewModel.SetValue(orderFilterResult);
                    }
                    else
                    {
                        stackPanel.Visibility = Visibility.Visible;
                        txtDelete.Visibility = Visibility.Visible;
                    }

                });
            }

        }



        public OrderFilterModel Filter { get; private set; }




        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Error comes from ErrorDataInfoExt.GetError; an empty string lets the save go ahead,
            // and any other text is shown to the user instead.
            if (String.IsNullOrEmpty(_viewModel.Error))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在执行数据保存，请稍后...";
                ThreadProxy.Execute(() =>
                {
                    return _viewModel.SaveFilter();
                }, SaveCallBack);
            }
            else
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
            }
        }

        /// <summary>
        /// Runs after SaveFilter finishes. On error the message is shown and the method returns
        /// before DialogResult is set, so the dialog stays open and the user can try again.
        /// </summary>
        private void SaveCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            this.DialogResult = true;
            MessageBoxHelper.ShowMessage("保存成功");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



        /// <summary>
        /// Raises PropertyChanged so bindings refresh, and answers IDataErrorInfo queries so the
        /// window can show and check validation messages.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            [field: NonSerialized()]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Created once per view model and used both by the reload in the dialog constructor
            /// and by SaveFilter.
            /// </summary>
            public OrderFilterRuleBLL FilterBLL { get; private set; }
            public ViewModel(OrderFilterModel filter, ShopType shopType)
            {
                this.ShopType = shopType;
                this.FilterBLL = OrderFilterRuleBLL.CreateInstances();
                if (filter != null)
                {
                    this.SetValue(filter);
                }
            }

            /// <summary>
            /// Each setter raises PropertyChanged only when the value differs. The items array is
            /// assigned by reference, so the view model and the source model share the same array
            /// object.
            /// </summary>
            public void SetValue(OrderFilterModel filter)
            {
                this.Id = filter.Id;
                this.Name = filter.Name;
                this.Sort = filter.Sort;
                this.IsOftened = filter.IsOftened;
                this.OrderFilterItems = filter.OrderFilterItems;
            }

            /// <summary>
            /// Builds a new model from the current values with IsEnable always true and the shop
            /// type fixed at construction. Id keeps its default of 0 when the dialog was opened
            /// without a filter.
            /// </summary>
            public bool SaveFilter()
            {

                OrderFilterModel orderFilter = new OrderFilterModel
                {
                    Id = this.Id,
                    Name = this.Name,
                    Sort = this.Sort,
                    IsOftened = this.IsOftened,
                    OrderFilterItems = this.OrderFilterItems,
                    IsEnable = true,
                    ShopType = this.ShopType
                };
                return FilterBLL.SaveData(orderFilter);

            }


            private string _name;
            public int Id { get; set; }
            public ShopType ShopType { get; private set; }
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    if (_name != value)
                    {
                        _name = value;
                        OnPropertyChanged("Name");
                    }
                }
            }
            /// <summary>
            /// A new filter starts with sort 9999 until SetValue replaces it.
            /// </summary>
            private int _sort = 9999;
            public int Sort
            {
                get
                {
                    return _sort;
                }
                set
                {
                    if (_sort != value)
                    {
                        _sort = value;
                        OnPropertyChanged("Sort");
                    }
                }
            }


            private bool _isOftened;
            public bool IsOftened
            {
                get
                {
                    return _isOftened;
                }
                set
                {
                    if (_isOftened != value)
                    {
                        _isOftened = value;
                        OnPropertyChanged("IsOftened");
                    }
                }
            }


            private OrderFilterItemModel[] _orderFilterItems;

            public OrderFilterItemModel[] OrderFilterItems
            {
                get { return _orderFilterItems; }
                set
                {
                    // Arrays are compared by reference, so assigning the same array again after
                    // changing its elements raises no notification.
                    if (_orderFilterItems != value)
                    {
                        _orderFilterItems = value;
                        OnPropertyChanged("OrderFilterItems");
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
                        this.OnPropertyChanged("WaitMessage");
                    }
                }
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
                        this.OnPropertyChanged("IsWaiting");
                    }
                }
            }
            public string Error
            {
                get { return ErrorDataInfoExt.GetError(this); }
            }

            /// <summary>
            /// Only Name and OrderFilterItems are checked; any other column name returns an empty
            /// string. For example, a 121-character Name fails the length rule, while a null
            /// OrderFilterItems passes and only an empty array fails.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    string msg = null;
                    switch (columnName)
                    {
                        case "Name":
                            if (string.IsNullOrWhiteSpace(this.Name))
                            {
                                msg = "请输入快捷搜索名称！";
                            }
                            else if (this.Name.Length > 120)
                            {
                                msg = "名称长度不可超过120";
                            }
                            break;
                        case "OrderFilterItems":
                            if (this.OrderFilterItems != null && this.OrderFilterItems.Length == 0)
                            {
                                msg = "请至少选择一个筛选条件";
                            }
                            break;

                    }
                    // An empty string is returned instead of null, since IDataErrorInfo treats an
                    // empty string as no error.
                    return msg == null ? string.Empty : msg;
                }
            }
        }
    }
}
