/*
 * Provides a dialog that creates or edits a combined order filter, built from at least two
 * existing simple filters of one shop type. In edit mode the constructor fetches the stored filter
 * through ThreadProxy, copies its name, sort and "often" flag into the nested ViewModel, and
 * reselects its children in the list box. If nothing is returned, it reveals stackPanel and
 * txtDelete instead. Save and delete both run through ThreadProxy and share DefaultCallBack, which
 * closes the dialog only on a true result. Validation of the name goes through IDataErrorInfo, and
 * a CollectionViewSource filter limits the choices to simple filters of the dialog's shop type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 订单组合自定义搜索编辑界面
    /// </summary>
    public partial class OrderFilterCombinedEdit
    {
        private ViewModel _viewModel;

        //系统类型
        private ShopType ShopType { get; set; }

        /// <summary>
        /// A null orderFilterMulti means create; a non-null one means edit and shows the delete
        /// button.
        /// </summary>
        public OrderFilterCombinedEdit(ShopType shopType, OrderFilterModel orderFilterMulti = null)
        {
            InitializeComponent();
            ShopType = shopType;
            // The passed filter is copied into the view model at once. After the fetch, InitData
            // overwrites those values with the stored ones.
            DataContext = _viewModel = new ViewModel(orderFilterMulti,shopType);
            if (orderFilterMulti != null)
            {
                Title = "编辑 - " + Title;
                this.delete.Visibility = Visibility.Visible;
                _viewModel.IsWaiting = true;
                ThreadProxy.Execute(() =>
                {
                    return _viewModel.FilterBLL.GetFilterById(orderFilterMulti);
                }, result =>
                {
                    _viewModel.IsWaiting = false;
                    // The error is shown but the method does not return, so the Result check below
                    // still runs.
                    if (result.HasError)
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    if (result.Result != null)
                    {
                        var filter = result.Result as OrderFilterModel;
                        _viewModel.InitData(filter);
                        if (filter != null)
                            foreach (var model in filter.ChildFilter)
                            {
                                // Each child is looked up by Id in FilterBLL.Filters, so the
                                // selection uses the list's own objects. If no filter has that Id,
                                // FirstOrDefault returns null and null is what gets added.
                                listBox.SelectedItems.Add(_viewModel.FilterBLL.Filters.FirstOrDefault(m => m.Id == model.Id));
                            }
                    }
                    else
                    {
                        this.stackPanel.Visibility = Visibility.Visible;
                        this.txtDelete.Visibility = Visibility.Visible;
                    }

                });
            }
            else
            {
                Title = "设置 - " + Title;

            }
        }



        private void CanCel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        //点击删除
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm($"确定删除 <b>{_viewModel.FileName}</b> "))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在删除，请稍后...";
                // Deletion targets the object passed to the constructor, not the fetched copy.
                ThreadProxy.Execute(_viewModel.DeleteFilterFile, DefaultCallBack);
            }
        }

        //点击保存
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Every selected item is cast to OrderFilterModel, and the selected filters become the
            // children of the combination.
            var orderfilters= listBox.SelectedItems.Cast<OrderFilterModel>()?.ToArray();
            // Selecting a single filter shows this message and saves nothing.
            if (orderfilters.Length < 2)
            {
                MessageBoxHelper.ShowMessage("请选择至少2项快捷搜索!");
                return;
            }
            // Error is empty only when FileName is filled in.
            if (string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在保存数据，请稍后...";
                // This overload passes orderfilters to ViewModel.Save.
                ThreadProxy.Execute(_viewModel.Save, orderfilters, DefaultCallBack);
            }
            else
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
            }
        }


        /// <summary>
        /// Shared by Save and Delete. It always clears the wait state, shows errors and stops.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }

            // Only a bool result acts: true closes the dialog and false asks the user to retry.
            // Any other result does nothing further.
            if (result.Result is bool)
            {
                if (result.Result as bool? == true)
                {
                    DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("操作失败，请重试！");
                }
            }
        }
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {

            if (e.Item == null)
                e.Accepted = false;

            // An item is accepted only if it is non-empty, not itself a combination and of the
            // dialog's shop type, so combinations and other shop types' filters stay out of the
            // choices.
            var model = e.Item as OrderFilterModel;
            //采用黑名单机制 只要要排除的条件成立就设为false    
            if (!model.IsEmpty && !model.IsCombination && model.ShopType ==
                ShopType)
                e.Accepted = true;
            else
                e.Accepted = false;
        }

        /// <summary>
        /// Holds the form fields and the BLL instance used by the dialog, and validates the name
        /// for WPF binding.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Kept only so DeleteFilterFile can pass it to the BLL.
            /// </summary>
            private readonly OrderFilterModel _orderFilterMulti;

            public ViewModel(OrderFilterModel orderFilterMulti, ShopType shopType)
            {
               _orderFilterMulti = orderFilterMulti;
                ShopType = shopType;
                FilterBLL = OrderFilterRuleBLL.CreateInstances();
                InitData(orderFilterMulti);
            }


            /// <summary>
            /// A null argument changes nothing, so a new filter keeps Id 0 and Sort 9999.
            /// </summary>
            public void InitData(OrderFilterModel orderFilterMulti)
            {

                if (orderFilterMulti != null)
                {
                    Id = orderFilterMulti.Id;
                    FileName = orderFilterMulti.Name;
                    Sort = orderFilterMulti.Sort;
                    Often = orderFilterMulti.IsOftened;
                }
            }

            public OrderFilterRuleBLL FilterBLL { get; private set; }

            public ShopType ShopType { get; private set; }

            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {

                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Joins the messages of every checked column. Only FileName is checked, so the result
            /// is either empty or that single message.
            /// </summary>
            public string Error =>
                string.Join(Environment.NewLine,
                    new[] { this["FileName"] }.Where(e => !string.IsNullOrWhiteSpace(e)));

            /// <summary>
            /// WPF calls this indexer for each bound property; any property other than FileName is
            /// always valid.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    if (columnName == "FileName")
                    {
                        if (string.IsNullOrWhiteSpace(FileName))
                            return "请填写组合搜索名称！";
                    }
                    return string.Empty;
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

            /// <summary>
            /// 加载信息
            /// </summary>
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

            private int _id;
            public int Id
            {
                get
                {
                    return _id;
                }
                set
                {
                    if (_id != value)
                    {
                        _id = value;
                        OnPropertyChanged("Id");
                    }
                }
            }

            private string _fileName;

            /// <summary>
            /// 组合搜索名称
            /// </summary>
            public string FileName
            {
                get
                {
                    return _fileName;
                }
                set
                {
                    if (_fileName != value)
                    {
                        _fileName = value;
                        OnPropertyChanged("FileName");
                    }
                }
            }

            /// <summary>
            /// 排序号
            /// </summary>
            private int _sort = 9999;
            /// <summary>
            /// New filters default to 9999 unless InitData loads a stored value.
            /// </summary>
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

            private bool _often;
            /// <summary>
            /// 是否常用
            /// </summary>
            public bool Often
            {
                get
                {
                    return _often;
                }
                set
                {
                    if (_often != value)
                    {
                        _often = value;
                        OnPropertyChanged("Often");
                    }
                }
            }


            public bool DeleteFilterFile()
            {
                return FilterBLL.DeleteFilterFile(_orderFilterMulti);
            }

            /// <summary>
            /// Id stays 0 for a new filter and keeps the stored Id when editing. Setting
            /// IsCombination true makes the list filter exclude this entry from later choice lists.
            /// </summary>
            public bool Save(OrderFilterModel[] orderfilters)
            {
                var newEntity = new OrderFilterModel
                {
                    Id = this.Id,
                    Name = this.FileName,
                    Sort = this.Sort,
                    IsOftened = this.Often,
                    ChildFilter = orderfilters,
                    IsCombination=true,
                    ShopType=this.ShopType
                };
                // The bool returned here is what DefaultCallBack uses to decide whether to close
                // the dialog.
                return FilterBLL.SaveCombinationFilter(newEntity);
            }
    }
}
}
