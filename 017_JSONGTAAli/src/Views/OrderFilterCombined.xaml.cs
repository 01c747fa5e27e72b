/*
 * A dialog for creating or editing a combined quick-search filter made from two or more existing
 * single filters. A private ViewModel holds the name, sort value, frequently-used flag and id,
 * checks the name through IDataErrorInfo, and wraps the CustomFilterBLL calls that save and
 * delete. When an existing filter is passed in, the constructor loads its stored version in the
 * background, fills the view model and preselects its child filters; if nothing is found, it shows
 * a deleted notice. Save and delete run through ThreadProxy and share DefaultCallBack, which
 * closes the dialog with a true result only when the operation returns true.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderFilterCombined.xaml 的交互逻辑
    /// </summary>
    public partial class OrderFilterCombined : BaseWindow
    {
        private ViewModel _viewModel;

        /// <summary>
        /// A null argument means a new filter. Otherwise the window switches to edit mode, shows
        /// the delete button and sets the waiting flag until the stored filter arrives.
        /// </summary>
        public OrderFilterCombined(OrderFilter orderFilterMulti = null)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new ViewModel(orderFilterMulti);
            if (orderFilterMulti != null)
            {
                this.Title = "编辑 - " + this.Title;
                delete.Visibility = Visibility.Visible;
                _viewModel.IsWaiting = true;
                ThreadProxy.Execute(() =>
                {
                    return _viewModel.FilterBLL.GetFilterById(orderFilterMulti); 
                }, (result) =>
                {
                    _viewModel.IsWaiting = false;
                    // An error shows its message but does not return; the Result check below still
                    // decides what is displayed.
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    if (result.Result != null)
                    {
                        var orderFilter = result.Result as OrderFilter;
                        _viewModel.InitData(orderFilter);

                        // Each child is looked up by Id in FilterBLL.Filters, and the instance
                        // found there is selected rather than the child object itself.
                        foreach (var item in orderFilter.ChildFilter)
                        {
                            this.listBox.SelectedItems.Add(_viewModel.FilterBLL.Filters.FirstOrDefault(m => m.Id == item.Id));
                        }
                    }
                    else
                    {
                        // No stored filter came back, so the panel and the deleted-notice text are
                        // shown in place of a selection.
                        stackPanel.Visibility = Visibility.Visible;
                        txtDelete.Visibility = Visibility.Visible;                        
                    }
                }, null);
            }
            else
            {
                this.Title = "设置 - " + this.Title;
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog and reports false to the caller.
        /// </summary>
        private void CanCel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation names the filter, but DeleteFilterFile works on the filter given to
            // the constructor, not on the edited fields.
            if (MessageBoxHelper.Confirm(string.Format("确定删除 <b>{0}</b> ", _viewModel.FileName)))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在删除，请稍后...";
                ThreadProxy.Execute(_viewModel.DeleteFilterFile, DefaultCallBack, null);
            }
        }

        /// <summary>
        /// Checks run in order: first at least two selected children, then the name rule from the
        /// view model's Error; only after both pass does the background save start.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBox.SelectedItems.Count < 2)
            {
                MessageBoxHelper.ShowMessage("请选择至少2项快捷搜索!");
                return;
            }
            if (string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                // The selected items are copied to an array before the save runs in the
                // background.
                var orderfilters = this.listBox.SelectedItems.Cast<OrderFilter>()?.ToArray();
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在保存数据，请稍后...";
                ThreadProxy.Execute(_viewModel.Save, orderfilters, DefaultCallBack, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
            }
        }

        /// <summary>
        /// Shared by save and delete. A false result asks the user to retry and keeps the dialog
        /// open; a result that is not a bool only clears the waiting state.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                if (result.Result is bool)
                {
                    if ((result.Result as bool?) == true)
                    {
                        this.DialogResult = true;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("操作失败，请重试！");
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only filters that are neither empty nor already combinations, so a combination
        /// cannot contain another combination.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item == null)
            {
                e.Accepted = false;
            }
            var orderFilter = e.Item as OrderFilter;
            if (!orderFilter.IsEmpty && !orderFilter.IsCombination)
            {
                e.Accepted = true;
            }
            else
            {
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Serves as the window's DataContext; every property setter raises PropertyChanged only
        /// when the value actually changes.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            public CustomFilterBLL FilterBLL { get; private set; }

            #region Construction
            private readonly OrderFilter _orderFilterMulti;
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public ViewModel(OrderFilter orderFilterMulti)
            {
                _orderFilterMulti = orderFilterMulti;
                FilterBLL = CustomFilterBLL.CreateInstances();
                InitData(orderFilterMulti);
            }

            /// <summary>
            /// Copies the id, name, sort value and frequently-used flag from a filter. Null keeps
            /// the current values, so a new filter keeps Id 0 and Sort 9999.
            /// </summary>
            public void InitData(OrderFilter orderFilterMulti)
            {
                if (orderFilterMulti != null)
                {
                    this.Id = orderFilterMulti.Id;
                    this.FileName = orderFilterMulti.Name;
                    this.Sort = orderFilterMulti.Sort;
                    this.Often = orderFilterMulti.IsOftened;
                }
            }

            #endregion

            #region INotifyPropertyChanged
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(
                        this,
                        new PropertyChangedEventArgs(propertyName));
                }
            }


            /// <summary>
            /// Joins the non-blank messages from the indexer with line breaks; only FileName is
            /// checked, so an empty string means the form is valid.
            /// </summary>
            public string Error
            {
                get
                {
                    return string.Join(
                        Environment.NewLine,
                        new[] { this["FileName"] }.Where(
                            e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// Returns the message for a blank or whitespace FileName, and an empty string for
            /// every other column.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    if (columnName == "FileName" &&
                        string.IsNullOrWhiteSpace(this.FileName))
                    {
                        return "请填写组合搜索名称！";
                    }
                    return string.Empty;
                }
            }

            #endregion

            #region IsWaiting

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

            #endregion

            #region WaitMessage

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

            #endregion

            #region Id

            private int _id;

            public int Id
            {
                get { return _id; }
                set
                {
                    if (_id != value)
                    {
                        _id = value;
                        OnPropertyChanged("Id");
                    }
                }
            }

            #endregion

            #region FileName

            private string _fileName;

            public string FileName
            {
                get { return _fileName; }
                set
                {
                    if (_fileName != value)
                    {
                        _fileName = value;
                        OnPropertyChanged("FileName");
                    }
                }
            }

            #endregion

            #region Sort

            /// <summary>
            /// New filters start with a sort value of 9999 until InitData copies a stored value.
            /// </summary>
            private int _sort = 9999;

            public int Sort
            {
                get { return _sort; }
                set
                {
                    if (_sort != value)
                    {
                        _sort = value;
                        OnPropertyChanged("Sort");
                    }
                }
            }

            #endregion

            #region Often

            private bool _often;

            public bool Often
            {
                get { return _often; }
                set
                {
                    if (_often != value)
                    {
                        _often = value;
                        OnPropertyChanged("Often");
                    }
                }
            }

            #endregion
            /// <summary>
            /// Deletes using the filter that was passed to the constructor, whatever the edited
            /// fields now hold.
            /// </summary>
            public bool DeleteFilterFile()
            {
                return FilterBLL.DeleteFilterFile(_orderFilterMulti);
            }

            /// <summary>
            /// Builds a new OrderFilter from the current fields with the selected children and
            /// IsCombination set to true. Id 0 comes from a new filter and a nonzero Id from the
            /// edited one; the bool result of SaveCombinationFilter goes to DefaultCallBack.
            /// </summary>
            public bool Save(OrderFilter[] orderfilters)
            {
                var filter = new OrderFilter();
                filter.Id = Id;
                filter.Name = FileName;
                filter.Sort = Sort;
                filter.IsOftened = Often;
                filter.ChildFilter = orderfilters;
                filter.IsCombination = true;
                return FilterBLL.SaveCombinationFilter(filter);
            }
        }
    }
}
