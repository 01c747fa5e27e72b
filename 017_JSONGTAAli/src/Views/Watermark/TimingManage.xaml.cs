/*
 * Shows the products of one timed watermark task in a list window, with the columns chosen by
 * whether the task is executing, executed or reduced. The window builds the columns, then hands
 * the shop, task and business object to a view model whose constructor starts loading the task
 * details at once. Delete, add and load work is passed to ThreadProxy.Execute along with a
 * callback. Each callback clears the waiting flag and shows the outcome. A successful delete or
 * add reloads the details, so the list is rebuilt from the server rather than edited in place.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views.Watermark
{
    /// <summary>
    /// TimingManage.xaml 的交互逻辑
    /// </summary>
    public partial class TimingManage : BaseWindow
    {
        TimingManageViewModel viewModel;
        public TimingManage(OnlineShop _shop, WatermarkTaskInfo taskInfo,CategoriesStatusEnum title,JSON.GTA.BLL.WatermarkTemplatTaskDataBLL _timeWatermarkApi)
        {
            InitializeComponent();
            // Columns are set up before the view model exists; UpdateGridView touches only named
            // XAML elements, so it does not need the DataContext.
            UpdateGridView(title);
            this.DataContext = viewModel = new TimingManageViewModel(_shop, taskInfo, _timeWatermarkApi);
        }
        /// <summary>
        /// 根据执行或者待执行和已执行，分别显示不同列
        /// </summary>
        /// <param name="title"></param>
        public void UpdateGridView( CategoriesStatusEnum title)
        {
            // Clearing first keeps a repeated call from adding the same column objects twice. For
            // Excuting the order becomes select, number, product id, title, create, timing, end,
            // operation; for Execuded it is number through end, then execution state and error
            // message.
            gridView.Columns.Clear();
            if (title == CategoriesStatusEnum.Excuting)
            {
                _Start.Visibility = Visibility.Visible;
                gridView.Columns.Add(SelectColumn);
            }
          
            gridView.Columns.Add(NumberColumn);
            gridView.Columns.Add(ProductId);
            gridView.Columns.Add(Title);
            gridView.Columns.Add(CreateTime);
            gridView.Columns.Add(TimingTime);
            gridView.Columns.Add(EndTime);
            if (title == CategoriesStatusEnum.Execuded)
            {
                _EndActivity.Visibility = Visibility.Visible;
                // Index 0 is the "no status filter" case in listView_Filter, so executed tasks
                // open showing every row.
                _EndActivity.SelectedIndex = 0;
                gridView.Columns.Add(ExecutingState);
                gridView.Columns.Add(ExecutionErrorMessage);
            }
            if (title == CategoriesStatusEnum.Reduction)
            {
                gridView.Columns.Add(ReductionStatus);
                gridView.Columns.Add(ReductionErrorMessage);
            }
            if (title == CategoriesStatusEnum.Excuting)
            {
                gridView.Columns.Add(Operation);
            }
        }
        void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The clicked hyperlink carries the detail id in its Tag; if ToInt32 yields null, id 0
            // is sent instead.
            int taskDetailId = (sender as System.Windows.Documents.Hyperlink).Tag.ToInt32() ?? 0;
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "正在删除....";
            // Deletion goes through the view model with the task id and a one-element id array;
            // the "删除" tag is what CallbackMethod puts in front of its success or failure text.
            ThreadProxy.Execute<int, int[], bool>(viewModel.Delete, viewModel.TaskInfo.Id, new int[] { taskDetailId }, CallbackMethod, "删除");
        }

        /// <summary>
        /// Shared callback for delete and add. Nothing is shown or reloaded when the call succeeds
        /// but returns false.
        /// </summary>
        void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModel.IsWaiting = false;
            viewModel.WaitMessage = "";
            if (obj.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Tag.ToString() + "失败", obj.Error.Message, false);
            }
            else
            {
                if (obj.Result.ToBoolean() == true)
                {
                    viewModel.Load();
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Tag.ToString() + "成功");
                }
            }
        }

        void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as System.Windows.Controls.CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            if (listView.SelectedItems.Count > 0)
            {
                // Selected rows are taken as WatermarkTaskDetail so that all their ids go to the
                // server in a single Delete call.
                List<WatermarkTaskDetail> details = listView.SelectedItems.Cast<WatermarkTaskDetail>().ToList();
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在删除....";
                ThreadProxy.Execute<int, int[], bool>(viewModel.Delete, viewModel.TaskInfo.Id, details.Select(o => o.Id).ToArray(), CallbackMethod, "删除");
            }
        }

        void Add_Click(object sender, RoutedEventArgs e)
        {
            TimingAddProduct timing = new TimingAddProduct(viewModel.OnlineShop);
            var r = timing.ShowDialog();
            // Only a dialog closed with true sends timing.Products on; closing it any other way
            // leaves the task unchanged.
            if (r == true)
            {
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在添加....";
                ThreadProxy.Execute<ICrossPlatform[], bool>(viewModel.AddProduct, timing.Products, this.CallbackMethod, "添加");
            }
        }

        void Search_Click(object sender, RoutedEventArgs e)
        {
            // Refreshing the list runs listView_Filter again for every item against the current
            // SearchText.
            listView.Refresh();
        }

        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            WatermarkTaskDetail context = e.Item as WatermarkTaskDetail;
            // A row matches when the search is empty, when the title contains it ignoring case, or
            // when the product id's digits contain it. For example, "12" matches product 51203.
            if (string.IsNullOrEmpty(viewModel.SearchText) || context.Title.ToLower().Contains(viewModel.SearchText.ToLower()) || context.ProductId.ToString().Contains(viewModel.SearchText))
            {
                e.Accepted = true;
                // The status dropdown only narrows rows that already passed the text test, and
                // only when it is visible, which is only in the executed view. Index 1 keeps
                // Success, 2 keeps Fail, 3 keeps CannotRun; any other index keeps the text result.
                if (_EndActivity.Visibility == Visibility.Visible)
                {
                    switch (_EndActivity.SelectedIndex)
                    {
                        case 0:
                            break;
                        case 1:
                            e.Accepted = context.ExecutionStatus == TaskExecutionStatus.Success;
                            break;
                        case 2:
                            e.Accepted = context.ExecutionStatus == TaskExecutionStatus.Fail;
                            break;
                        case 3:
                            e.Accepted = context.ExecutionStatus == TaskExecutionStatus.CannotRun;
                            break;
                    }
                }
            }
            else
            {
                e.Accepted = false;
            }
        }

        private void CopyProuctID_Click(object sender, RoutedEventArgs e)
        {
            // The null check only guards the empty case; every selected row's product id is
            // copied, one per line.
            if (listView.SelectedItem != null)
            {
                var selected = listView.GetSelectedItems<WatermarkTaskDetail>();
                List<long> lists = new List<long>();
                lists.AddRange(selected.Select(p => p.ProductId));
                JSON.GTA.Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, lists));
            }
        }
    }
    public class TimingManageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized goes on the explicit backing field, which the field-like event syntax
        /// would not expose; the add and remove accessors only forward to it.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private bool _isWaiting;
        public bool IsWaiting
        {
            get
            {
                return this._isWaiting;
            }
            set
            {
                // Like the other setters, this raises PropertyChanged only on a real change.
                // Turning waiting off also nulls WaitMessage, so callers that then set "" raise a
                // second change.
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                    if (!this._isWaiting)
                    {
                        this.WaitMessage = null;
                    }
                }
            }
        }
        private string _waitMessage;
        public string WaitMessage
        {
            get
            {
                return this._waitMessage;
            }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }
        private List<WatermarkTaskDetail> _data;
        public List<WatermarkTaskDetail> Data
        {
            get
            {
                return _data;
            }
            set
            {
                if (this._data != value)
                {
                    this._data = value;
                    this.OnPropertyChanged("Data");
                }
            }
        }

        private string _searchText;
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                if (this._searchText != value)
                {
                    this._searchText = value;
                    this.OnPropertyChanged("SearchText");
                }
            }
        }
        public OnlineShop OnlineShop;
        public WatermarkTaskInfo TaskInfo;
        public JSON.GTA.BLL.WatermarkTemplatTaskDataBLL _timeWatermarkApi
        {
            set;
            get;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="taskInfo"></param>
        /// <param name="timeWatermarkApi"></param>
        public TimingManageViewModel(OnlineShop shop, WatermarkTaskInfo taskInfo,JSON.GTA.BLL.WatermarkTemplatTaskDataBLL timeWatermarkApi)
        {
            _timeWatermarkApi = timeWatermarkApi;
            OnlineShop = shop;
            TaskInfo = taskInfo;
            Load();
        }
        public void Load()
        {
            this.IsWaiting = true;
            this.WaitMessage = "正在获取任务详情....";
            // Fetching the details runs through ThreadProxy; Data is replaced only in
            // LoadCallbackMethod.
            ThreadProxy.Execute<int, List<WatermarkTaskDetail>>(_timeWatermarkApi.GetTaskDetails, TaskInfo.Id, LoadCallbackMethod);
        }
        void LoadCallbackMethod(ThreadProxyCallbackResult obj)
        {
            this.IsWaiting = false;
            this.WaitMessage = "";
            if (obj.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // Rows come back without the task-level times, so each one is stamped with the
                // task's create, begin and end times. Each row also gets a 1-based Index in list
                // order, so three rows are numbered 1, 2, 3.
                this.Data = obj.Result as List<WatermarkTaskDetail>;
                int index = 0;
                foreach (var item in Data)
                {
                    item.CreateTime = TaskInfo.CreateTime;
                    item.BeginTime = TaskInfo.BeginTime;
                    item.EndTime = TaskInfo.EndTime;
                    index++;
                    item.Index = index;
                }
            }
        }
        public bool Delete(int taskId, int[] taskDetailIds)
        {
            return _timeWatermarkApi.Delete(taskId, taskDetailIds);
        }

        /// <summary>
        /// Each picked item is cast to AliProduct and turned into a detail holding its subject, id
        /// and image. Items whose id is null or 0, or whose id is already in Data, are skipped. For
        /// example, picking ids 5, 7 and null when 5 is already listed sends only 7.
        /// </summary>
        public bool AddProduct(ICrossPlatform[] crossPlatforms)
        {
            List<WatermarkTaskDetail> details = new List<WatermarkTaskDetail>();
            bool hasproduct = false;
            foreach (var item in crossPlatforms)
            {
                var product = item as Ali.Entity.AliProduct;
                var detial = new WatermarkTaskDetail()
                {
                    Title = product.Subject,
                    ProductId = product.ProductId ?? 0,
                    Image = product.Image
                };
                if (Data.FirstOrDefault(o => o.ProductId == detial.ProductId) != null || product.ProductId == null || product.ProductId == 0)
                {
                    hasproduct = true;
                    continue;
                }
                else
                {
                    details.Add(detial);
                }
            }
            if (hasproduct)
            {
                 // One notice covers all skipped items, however many there were.
                 JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("已自动过滤本地产品和已存在的产品");
            }
            // When nothing is left to add, this throws instead of calling the server.
            if (!details.IsEmptyAndGreaterThanZero())
            {
                throw new Exception("请选择未在任务中的产品");
            }
            return _timeWatermarkApi.AddProduct(details.ToArray(), this.TaskInfo.Id);
        }
    }
}
