/*
 * Shows a list of logistics channel records and narrows it to the package ids typed into a search
 * box. The window gives its record list to LogisticsChannelViewModel and uses it as DataContext.
 * Search_Click passes the box text to Search, which parses the ids and raises Refresh. The window
 * answers Refresh by refreshing listView, and listView_Filter then asks the view model's Filter
 * about each row. A separate button copies the package ids of the selected rows to the clipboard,
 * one per line.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views.Warehouse
{
    /// <summary>
    /// 物流订单渠道
    /// </summary>
    public partial class LogisticsChannelManager : BaseWindow
    {
        /// <summary>
        /// The single view model instance for this window; it is both the DataContext and the
        /// source of every filter decision.
        /// </summary>
        public LogisticsChannelViewModel _viewModel;
        public LogisticsChannelManager(List<LogisticsChannels> channels)
        {
            InitializeComponent();

            DataContext = _viewModel = new LogisticsChannelViewModel(channels);
            // Without this subscription a new search would change the view model's state but the
            // list would not be filtered again.
            _viewModel.Refresh += _viewModel_Refresh;
        }

        /// <summary>
        /// 查询数据刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _viewModel_Refresh(object sender, EventArgs e)
        {
            listView.Refresh();
        }

        /// <summary>
        /// 查询包裹号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // The view model is only called once the window has finished initializing.
            if (this.IsInitialized)
            {
                _viewModel.Search(Content.Text);
            }
        }

        /// <summary>
        /// 选择指定订单，以便复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChooseItem_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 复制订单数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyPacaageIds_Click(object sender, RoutedEventArgs e)
        {
            var selectItem = listView.SelectedItems;
            // With no selected rows the clipboard is left untouched.
            if (selectItem.Count > 0)
            {
                var data = new List<string>();
                foreach (LogisticsChannels item in selectItem)
                {
                    data.Add(item.PackageId);
                }
                // Ids are joined with the platform line break, so three selected rows give three
                // lines.
                ClipboardUtility.SetText(string.Join(Environment.NewLine, data));
            }
        }

        /// <summary>
        /// 过滤
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listView_Filter(object sender, FilterEventArgs e)
        {
            // A row is shown exactly when the view model's Filter returns true for it.
            e.Accepted = _viewModel.Filter(e.Item);

        }
    }



    #region 数据模型
    /// <summary>
    /// Holds the channel records and the current search state that the window's filter reads.
    /// </summary>
    public class LogisticsChannelViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        /// <summary>
        /// An explicit backing delegate for PropertyChanged, so the NonSerialized attribute can be
        /// applied to the handler list.
        /// </summary>
        [NonSerialized()]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region 绑定属性
        /// <summary>
        /// 物流订单渠道数据
        /// </summary>
        private ObservableCollection<LogisticsChannels> _channels;
        public ObservableCollection<LogisticsChannels> Channels
        {
            get { return _channels; }
            set
            {
                if (_channels != value)
                {
                    _channels = value;
                    this.OnPropertyChanged("Channels");
                }
            }
        }
        #endregion

        #region 构造函数
        public LogisticsChannelViewModel(List<LogisticsChannels> channels)
        {
            // For a null or empty list, Channels stays null.
            if (channels != null && channels.Any())
            {
                Channels = new ObservableCollection<LogisticsChannels>(channels);
            }
        }
        #endregion

        #region 检索方法
        /// <summary>
        /// The normalized numeric ids from the last non-blank search; a row matches only if its
        /// PackageId equals one of them.
        /// </summary>
        String[] searchIds;
        private String[] searchKeys;

        private bool _hasSearch;
        /// <summary>
        /// Read-only; only Search sets it. It tells Filter whether to match ids or accept every
        /// row.
        /// </summary>
        public bool HasSearch
        {
            get
            {
                return _hasSearch;
            }
        }

        public void Search(string searchText)
        {
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Splitting uses spaces, ASCII commas and full-width commas, so "123, abc，0045"
                // gives the keys "123", "abc" and "0045".
                this.searchKeys = searchText.Split(new char[] { ' ', ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
                List<string> ids = new List<string>();
                long id;
                foreach (var item in searchKeys)
                {
                    // Keys that do not parse as long are dropped; in the example "abc" is skipped
                    // and "0045" is stored as "45".
                    if (long.TryParse(item.Trim(), out id))
                    {
                        ids.Add(id.ToString());
                    }
                }
                this.searchIds = ids.ToArray();
                // If no key parsed, searchIds is empty while HasSearch is true, so Filter rejects
                // every row.
                _hasSearch = true;
            }
            else
            {
                _hasSearch = false;
            }
            // Refresh is raised on every call, including a blank search, so clearing the box shows
            // all rows again.
            this.OnRefresh();
        }

        public event EventHandler Refresh;

        protected void OnRefresh()
        {
            if (Refresh != null)
                Refresh(this, EventArgs.Empty);
        }

        public bool Filter(object value)
        {
            // Items that are not LogisticsChannels are always rejected.
            var item = value as LogisticsChannels;

            if (item == null)
                return false;
            if (HasSearch)
            {
                // The comparison is an exact string match, so a PackageId of "0045" would not
                // match the normalized id "45".
                if (searchIds != null && searchIds.Count(t => t == item.PackageId) > 0)
                    return true;
            }
            else
            {
                return true;
            }
            return false;
        }
        #endregion
    }

    #endregion
}
