/*
 * Lists a shop's timed watermark tasks in three tabs, chosen by comparing each task's BeginTime
 * and EndTime with the current time: waiting (not yet started), running, and completed.
 * TimingTaskListViewModel loads the tasks through ThreadProxy, then recounts the tabs and numbers
 * the rows of the selected tab. Changing the selected tab rebuilds the grid columns on the window
 * and loads the tasks again. The hyperlinks in each row send cancel, immediate restore and retry
 * requests through ThreadProxy. These requests share CallbackMethod, which clears the wait state
 * and reports the result. listView_Filter applies the search text and the same time windows that
 * LoadCategories uses for counting.
 */
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.WatermarkTemplate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views.Watermark
{
    /// <summary>
    /// 定timebackup
    /// </summary>
    public partial class TimingTaskList : ControlLibrary.BaseWindow
    {
        /// <summary>
        /// The view model keeps a reference back to this window so that it can change gridView's
        /// columns.
        /// </summary>
        TimingTaskListViewModel viewModel;

        public TimingTaskList(JSON.GTA.Entity.OnlineShop shop)
        {
            // This must run before the view model is built, because its constructor adds the
            // window's named columns to gridView right away.
            InitializeComponent();

            DataContext = viewModel = new TimingTaskListViewModel(shop, this);
        }

        /// <summary>
        /// 取消定时任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Each row's hyperlink carries its WatermarkTaskInfo in Tag.
            var data = (sender as Hyperlink).Tag as WatermarkTaskInfo;
            //取消定时任务

            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "正在取消任务";
            // The trailing string is what CallbackMethod reads from obj.Tag to build its success
            // or failure message.
            ThreadProxy.Execute(viewModel._timeWatermarkApi.Cancel, data.Id, CallbackMethod, "删除");
        }

        #region 重写方法
        /// <summary>
        /// 重写关闭方法
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The setter acts only on a change: if another tab was selected, it also rebuilds the
            // columns and calls Load.
            viewModel.Categorie = CategoriesStatusEnum.ExecutionOfTrial;     //关闭重置选中
            base.OnClosing(e);
        }
        #endregion

        /// <summary>
        /// 定timebackup取消回调
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Clearing IsWaiting already nulls WaitMessage through its setter; the next line sets
            // it to an empty string.
            viewModel.IsWaiting = false;
            viewModel.WaitMessage = "";
            if (obj.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(obj.Tag.ToString() + " 失败", obj.Error.Message, false);
            }
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(string.Format("{0}成功", obj.Tag));
            }
        }

        /// <summary>
        /// 编辑定时任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Update_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Hyperlink).Tag as WatermarkTaskInfo;
            //编辑定时任务
            TimingAdd w = new TimingAdd(viewModel.OnlineShop, null, data);
            // The list is reloaded only when the edit dialog returns true.
            if (w.ShowDialog() == true)
            {
                viewModel.Load();
            }
        }

        /// <summary>
        /// 立即还原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImmediatelyRestore_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Hyperlink).Tag as WatermarkTaskInfo;
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "立即还原";

            // EndTime is set to now on the local item before the request. Under the filter's
            // EndTime <= now rule, the row then counts as completed on its next evaluation.
            data.EndTime = DateTime.Now;
            ThreadProxy.Execute(viewModel._timeWatermarkApi.ImmediatelyRestore, data.Id, CallbackMethod, "立即还原");
        }

        /// <summary>
        /// 商品查看管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductDetail_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Hyperlink).Tag as WatermarkTaskInfo;
            //商品查看管理

            TimingManage w = new TimingManage(viewModel.OnlineShop, data, viewModel.Categorie, viewModel._timeWatermarkApi);
            w.ShowDialog();
            // The list is reloaded whatever the management dialog returns.
            viewModel.Load();
        }

        /// <summary>
        /// 重试还原失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void retryReduction_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Hyperlink).Tag as WatermarkTaskInfo;
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "重试还原失败";
            // Both retry handlers pass TaskExecutionStatus.Custom as a second argument next to the
            // task id.
            ThreadProxy.Execute(viewModel._timeWatermarkApi.RetryRestoreError, data.Id, TaskExecutionStatus.Custom, CallbackMethod, "重试还原失败");
        }

        /// <summary>
        /// 重试失败
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void retryExecution_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Hyperlink).Tag as WatermarkTaskInfo;
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "重试失败";
            ThreadProxy.Execute(viewModel._timeWatermarkApi.RetryPublishError, data.Id, TaskExecutionStatus.Custom, CallbackMethod, "重试失败");
        }

        /// <summary>
        /// 过滤查找
        /// </summary>
        private void listView_Filter(object sender, FilterEventArgs e)
        {
            var data = e.Item as WatermarkTaskInfo;
            if (data != null)
            {
                // A blank search matches every task; otherwise the match is a case-sensitive
                // substring of TaskName.
                if (string.IsNullOrWhiteSpace(viewModel.SearchText) || data.TaskName.Contains(viewModel.SearchText))
                {
                    switch (viewModel.Categorie)
                    {
                        //待执行中
                        case CategoriesStatusEnum.ExecutionOfTrial:
                            // Waiting tab: the task has not started yet.
                            if (data.BeginTime > DateTime.Now)
                            {
                                e.Accepted = true;
                                return;
                            }
                            e.Accepted = false;
                            break;
                        //正在执行中
                        case CategoriesStatusEnum.Running:
                            // Running tab: with BeginTime 10:00, EndTime 12:00 and the time now
                            // 11:00, the task is shown here.
                            if (data.BeginTime <= DateTime.Now && DateTime.Now < data.EndTime)
                            {
                                e.Accepted = true;

                                return;
                            }
                            e.Accepted = false;
                            break;
                        //完成
                        case CategoriesStatusEnum.Completed
                            :
                            if (data.EndTime <= DateTime.Now)
                            {
                                e.Accepted = true;

                                return;
                            }
                            e.Accepted = false;
                            break;

                    }
                }
            }
            // Reached for a null item, a search miss, or a category that did not return early, so
            // the row is hidden.
            e.Accepted = false;
        }

        /// <summary>
        /// 搜索信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // The search box is not applied until this button runs the filter again.
            listView.Refresh();
        }

    }

    #region 数据模型操作

    /// <summary>
    /// Holds the tab list, the selected tab, the search text and the wait indicator for
    /// TimingTaskList. It also owns the task API and rebuilds the window's columns.
    /// </summary>
    public class TimingTaskListViewModel : INotifyPropertyChanged
    {

        #region INotifyPropertyChanged Members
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
        /// Bound wait flag; setting it to false also clears WaitMessage.
        /// </summary>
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
                    if (!_isWaiting)
                    {
                        this.WaitMessage = null;
                    }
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

        /// <summary>
        /// timebackup的类型状态
        /// </summary>
        private List<CategoriesStatus> _categories;
        public List<CategoriesStatus> Categories
        {
            get { return _categories; }
            set
            {
                if (_categories != value)
                {
                    _categories = value;
                    this.OnPropertyChanged("Categories");
                }
            }
        }

        /// <summary>
        /// Not set in the constructor, so the first load uses the enum's default value.
        /// </summary>
        private CategoriesStatusEnum _Categorie;
        /// <summary>
        /// 当前选中的timebackup状态
        /// </summary>
        public CategoriesStatusEnum Categorie
        {
            get { return _Categorie; }
            set
            {
                if (_Categorie != value)
                {
                    _Categorie = value;
                    this.OnPropertyChanged("Categorie");
                    // Columns are rebuilt before Load so that the grid's layout already fits the
                    // new tab when the data arrives.
                    ColumnConvert();
                    Load();
                }
            }
        }

        private string _searchText;
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    this.OnPropertyChanged("SearchText");
                }
            }
        }

        #endregion

        #region 度表字段转换
        /// <summary>
        /// 度表字段转换
        /// </summary>
        private void ColumnConvert()
        {
            // The columns are re-added from scratch in a fixed order: six shared columns, then the
            // tab's own columns, then Operation last.
            _timingTaskList.gridView.Columns.Clear();
            _timingTaskList.gridView.Columns.Add(_timingTaskList.numberColumn);
            _timingTaskList.gridView.Columns.Add(_timingTaskList.taskName);
            _timingTaskList.gridView.Columns.Add(_timingTaskList.taskNote);
            _timingTaskList.gridView.Columns.Add(_timingTaskList.createTime);
            _timingTaskList.gridView.Columns.Add(_timingTaskList.timingTime);        //开始时间
            _timingTaskList.gridView.Columns.Add(_timingTaskList.endTime);              //结束时间 
            // Only the running tab shows the execution status column.
            if (this.Categorie == CategoriesStatusEnum.Running)
            { //执行状态
                _timingTaskList.gridView.Columns.Add(_timingTaskList.ExecutionStatus);
            }
            // Only the completed tab shows the execution and restore counts.
            if (this.Categorie == CategoriesStatusEnum.Completed)
            { //执行数量，还原数量
                _timingTaskList.gridView.Columns.Add(_timingTaskList.ExecutionNumber);
                _timingTaskList.gridView.Columns.Add(_timingTaskList.ReductionNumber);
            }
            _timingTaskList.gridView.Columns.Add(_timingTaskList.Operation);    //操作
        }
        #endregion

        #region API
        /// <summary>
        /// timer API
        /// </summary>
        public WatermarkTemplatTaskDataBLL _timeWatermarkApi { get; set; }

        /// <summary>
        /// Set in the constructor before ColumnConvert runs, which depends on it.
        /// </summary>
        private TimingTaskList _timingTaskList;

        public JSON.GTA.Entity.OnlineShop OnlineShop;

        #endregion

        #region 构造方法
        public TimingTaskListViewModel(JSON.GTA.Entity.OnlineShop shop, TimingTaskList timingTaskList)
        {
            var categories = new List<CategoriesStatus>();
            categories.Add(new CategoriesStatus(CategoriesStatusEnum.ExecutionOfTrial));
            categories.Add(new CategoriesStatus(CategoriesStatusEnum.Running));
            categories.Add(new CategoriesStatus(CategoriesStatusEnum.Completed));
            // All three categories are always present, so the FirstOrDefault lookups in
            // LoadCategories find their entry.
            this.Categories = categories;

            this.OnlineShop = shop;
            _timingTaskList = timingTaskList;
            // The task API is obtained for this shop; Load and the row actions in the window all
            // go through it.
            _timeWatermarkApi = JSON.GTA.BLL.WatermarkTemplatTaskDataBLL.EnsureInstance(shop);
            ColumnConvert();
            Load();
        }
        #endregion

        /// <summary>
        /// Recounts the tabs from _timeWatermarkApi.Datas and numbers the rows of the selected tab.
        /// </summary>
        public void LoadCategories()
        {
            int i = 1;
            foreach (var item in this.Categories)
            {
                // Counts are reset first, so a reload does not add to the previous totals.
                item.Count = 0; //初始化为0
            }
            //定timebackup类型加载
            if (_timeWatermarkApi.Datas.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in _timeWatermarkApi.Datas)//遍历
                {
                    //待执行试试执行任务
                    if (item.BeginTime > DateTime.Now)
                    {
                        Categories.FirstOrDefault(o => o.CategoriesStatusEnum == CategoriesStatusEnum.ExecutionOfTrial).Count++;
                        if (this.Categorie == CategoriesStatusEnum.ExecutionOfTrial)
                        {
                            // Only tasks of the selected tab get an Index. With Running selected
                            // and tasks waiting, running, running in order, the two running tasks
                            // get 1 and 2.
                            item.Index = i;
                            i++;
                        }
                    }
                    //执行分析中属于正在执行中
                    else if (item.BeginTime <= DateTime.Now && System.DateTime.Now < item.EndTime)
                    {
                        Categories.FirstOrDefault(o => o.CategoriesStatusEnum == CategoriesStatusEnum.Running).Count++;
                        if (this.Categorie == CategoriesStatusEnum.Running)
                        {
                            item.Index = i;
                            i++;
                        }
                    }
                    //执行完成
                    else if (item.EndTime <= DateTime.Now)
                    {
                        Categories.FirstOrDefault(o => o.CategoriesStatusEnum == CategoriesStatusEnum.Completed).Count++;
                        if (this.Categorie == CategoriesStatusEnum.Completed)
                        {
                            item.Index = i;
                            i++;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 加载显示定timebackup信息
        /// </summary>
        public void Load()
        {
            this.IsWaiting = true;
            this.WaitMessage = "正在加载.....";
            // GetTaskInfo runs through ThreadProxy, and LoadCallbackMethod handles the result.
            ThreadProxy.Execute(_timeWatermarkApi.GetTaskInfo, LoadCallbackMethod);
        }


        void LoadCallbackMethod(ThreadProxyCallbackResult obj)
        {
            this.IsWaiting = false;
            this.WaitMessage = "";
            if (obj.HasError)
            {
                // The error is shown, but the tabs are still recounted from whatever data the API
                // holds.
                ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            LoadCategories();
        }

    }


    /// <summary>
    /// 类目分类
    /// </summary>
    public class CategoriesStatus : INotifyPropertyChanged
    {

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

        public CategoriesStatus(CategoriesStatusEnum categories)
        {
            this.CategoriesStatusEnum = categories;
        }

        private int _count;
        /// <summary>
        /// 设置关键字相关数量
        /// </summary>
        public int Count
        {
            get { return _count; }
            set
            {
                // No notification is raised when the count is set to the value it already has.
                if (_count != value)
                {
                    _count = value;
                    this.OnPropertyChanged("Count");
                }
            }
        }

        /// <summary>
        /// Fixed at construction; LoadCategories matches tabs by this value.
        /// </summary>
        public CategoriesStatusEnum CategoriesStatusEnum { get; private set; }
    }

    #endregion
}
