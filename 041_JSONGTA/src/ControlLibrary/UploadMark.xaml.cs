/*
 * Lets the user decide, for each mark in MarkBLL.LocalMarks, whether to upload it as a new member
 * mark, merge it into an existing member mark or ignore it, and then applies those choices. The
 * nested ViewModel loads member marks through MarkBLL.LoadMark with two extra choice entries,
 * wraps every local mark in a MarkDataInfo and preselects a match for each. The upload button runs
 * ViewModel.uploadMark through ThreadProxy; items that succeed are removed, and the window closes
 * with a true DialogResult only once none remain. Any other close asks for confirmation.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// UploadMark.xaml 的交互逻辑
    /// </summary>
    public partial class UploadMark : BaseWindow
    {
        #region ViewModel
        /// <summary>
        /// 标记视图
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// 标记业务
            /// </summary>
            public MarkBLL markBll;
            /// <summary>
            /// 标记数据操作
            /// </summary>
            private IMarkDAL dal;

            private ObservableCollection<MarkDataInfo> _items;
            /// <summary>
            /// 本地标记集合
            /// </summary>
            public ObservableCollection<MarkDataInfo> Items
            {
                get { return _items; }
                set
                {
                    if (_items != value)
                    {
                        _items = value;
                        OnPropertyChanged("Items");
                    }
                }
            }

            /// <summary>
            /// Choices offered for every local mark: the SeqId 0 entry, the loaded non-system
            /// member marks, and the SeqId -1 entry.
            /// </summary>
            private ObservableCollection<MemberMark> _memberMarks;

            public ObservableCollection<MemberMark> MemberMarks
            {
                get { return _memberMarks; }
                set
                {
                    if (_memberMarks != value)
                    {
                        _memberMarks = value;
                        OnPropertyChanged("MemberMarks");
                    }
                }
            }

            public ViewModel()
            {
                // Member marks are loaded before the local items are built because loadMarkSelect,
                // called last, matches against them.
                markBll = MarkBLL.Instance;
                RefreshMemberMarks();
                if (markBll.LocalMarks != null && markBll.LocalMarks != null)
                {
                    // Wraps each local mark so its row can carry a chosen action and a result
                    // message.
                    MarkDataInfo[] marks = new MarkDataInfo[markBll.LocalMarks.Count];
                    for (int i = 0; i < markBll.LocalMarks.Count; i++)
                    {
                        marks[i] = new MarkDataInfo(markBll.LocalMarks[i]);
                    }
                    Items = new ObservableCollection<MarkDataInfo>(marks);
                }
                loadMarkSelect();
            }

            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private bool _isWaiting;

            /// <summary>
            /// 是否正在获取数据
            /// </summary>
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
            /// <summary>
            /// 正在获取数据的消息
            /// </summary>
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

            /// <summary>
            /// Preselects an action for every item: a member mark with the same Title, else one
            /// with the same ShortTitle, else the first entry of MemberMarks. A local mark with an
            /// empty ShortTitle and no title match gets the first empty-ShortTitle entry, which can
            /// be one of the two inserted choice entries. Running it again overwrites manual
            /// choices on all items.
            /// </summary>
            public void loadMarkSelect()
            {
                foreach (var item in Items)
                {
                    var mark = MemberMarks.Where(m => m.Title == item.Mark.Title).FirstOrDefault();
                    if (mark == null)
                    {
                        mark = MemberMarks.Where(m => m.ShortTitle == item.Mark.ShortTitle).FirstOrDefault();
                    }
                    if (mark != null)
                    {
                        item.SelectData = mark;
                    }
                    else
                    {
                        item.SelectData = MemberMarks[0];
                    }
                }
            }
            /// <summary>
            /// 刷新标记显示集合
            /// </summary>
            public void RefreshMemberMarks()
            {
                // A null result from LoadMark is treated as an empty list, so the two choice
                // entries are still added.
                List<MemberMark> rmemberMarks = markBll.LoadMark();
                if (rmemberMarks == null)
                {
                    rmemberMarks = new List<MemberMark>();
                }
                // SeqId 0 and -1 are the codes uploadMark tests: 0 uploads the mark as new and -1
                // is passed on to UpdateMark; every other SeqId merges into that member mark.
                rmemberMarks.Insert(0, new MemberMark() { SeqId = 0, Title = "上传为新标记", ShortTitle = string.Empty });
                rmemberMarks.Add(new MemberMark() { SeqId = -1, Title = "忽略该标记(该操作将会导致当前标记丢失)", ShortTitle = string.Empty });
                // On a refresh the existing collection is kept and each entry is inserted or
                // replaced by matching SeqId, so bindings keep the same instance; system marks are
                // excluded in both branches.
                if (MemberMarks != null)
                {
                    foreach (var item in rmemberMarks.Where(m => !m.IsSystem))
                        MemberMarks.InsertOrReplaceForThread(item, (x, y) => x.SeqId == y.SeqId);
                }
                else
                {
                    MemberMarks = new ObservableCollection<MemberMark>(rmemberMarks.Where(m => !m.IsSystem));
                }
            }

            /// <summary>
            /// 上传标记
            /// </summary>
            public void uploadMark()
            {
                IsWaiting = true;
                WaitMessage = "正在上传标记...";
                // Iterates a copy because successful items are removed from Items inside the loop;
                // uploads_Click starts this only when every item has a SelectData, which the loop
                // reads without a null check.
                foreach (var item in Items.ToList())
                {
                    bool isremove = false;
                    // A false result from Upload leaves the row in place with a message asking the
                    // user to choose a merge target instead.
                    if (item.SelectData.SeqId == 0)
                    {
                        if (markBll.Upload(item.Mark))
                        {
                            isremove = true;
                        }
                        else
                        {
                            item.Message = "已存在该标记,选择合并项!";
                        }
                    }
                    // SeqId -1 calls UpdateMark with -1, any other non-zero SeqId calls it with
                    // that SeqId; an item with SeqId 0 skips both branches.
                    if (item.SelectData.SeqId == -1)
                    {
                        if (markBll.UpdateMark(item.Mark.Id, -1))
                        {
                            isremove = true;
                        }
                        else
                        {
                            item.Message = "删除失败!";
                        }
                    }
                    else if(item.SelectData.SeqId != 0)
                    {
                        if (markBll.UpdateMark(item.Mark.Id, item.SelectData.SeqId))
                        {
                            isremove = true;
                        }
                        else
                        {
                            item.Message = "合并失败!";
                        }
                    }
                    // Only successful rows are removed, through RemoveForThread; failed rows stay
                    // with their Message so the user can change the choice and retry.
                    if (isremove)
                    {
                        Items.RemoveForThread(item);
                    }
                }
            }

        }
        #endregion
        #region 属性
        /// <summary>
        /// UploadMark.xaml 的视图控制器
        /// </summary>
        private ViewModel _viewModel;
        /// <summary>
        /// 是否提交过
        /// </summary>
        public bool isUplod = false;
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public UploadMark()
        {
            InitializeComponent();
            // The view model loads marks synchronously in its constructor, so building the window
            // waits on MarkBLL.LoadMark.
            this.DataContext = _viewModel = new ViewModel();
        }
        #endregion
        #region 方法
        /// <summary>
        /// 判断listview有没有被选中项
        /// </summary>
        public bool IsSelected 
        {
            get
            {
                // Reading this property has a side effect: when nothing is selected it shows a
                // message before returning false.
                if (this.listView.SelectedItems.Count <= 0)
                {
                    MessageBoxHelper.ShowMessage("没有选中项！");
                }
                return this.listView.SelectedItems.Count > 0;
            }
        }
        #endregion
        #region 事件
        /// <summary>
        /// 点击上传标记按钮
        /// </summary>
        private void uploads_Click(object sender, RoutedEventArgs e)
        {
            
            // Error is empty only when SelectData is set, so this proceeds only if every row has
            // an action chosen; with no rows at all it proceeds too.
            if (!_viewModel.Items.Any((MarkDataInfo m) => m.Error != ""))
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在执行操作...";
                // The wait flags set here are cleared in DefaultCallBack, which receives the
                // outcome of uploadMark.
                ThreadProxy.Execute(_viewModel.uploadMark, DefaultCallBack);
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择操作项！");
            }
        }
        /// <summary>
        /// 异步回调
        /// </summary>
        void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // The wait indicator is cleared on both the error and the success path.
            _viewModel.IsWaiting = false;
            _viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            // The dialog succeeds only when every item was removed; otherwise the window stays
            // open showing the failed rows. Setting isUplod before DialogResult keeps OnClosing
            // from asking for confirmation on this close.
            if (_viewModel.Items.Count == 0)
            {
                isUplod = true;
                MessageBoxHelper.ShowMessage("操作成功！");
                this.DialogResult = true;
            }
        }
        /// <summary>
        /// 点击取消按钮
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, which passes through OnClosing and its
            // confirmation.
            this.DialogResult = false;
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Any close before a complete upload asks the user; answering no cancels the close.
            if (!isUplod)
            {
                if (!MessageBoxHelper.ConfirmYesNo("上传操作未完成 退出窗体将关闭程序!,是否继续退出?"))
                {
                    e.Cancel = true;
                }
            }
            base.OnClosing(e);
        }
        /// <summary>
        /// 点击批量上传为新标记
        /// </summary>
        private void ALLAdd_Click(object sender, RoutedEventArgs e)
        {
            //判断有没有选中项
            if (IsSelected)
            {
                //遍历所有选中项
                foreach (var mark in this.listView.SelectedItems)
                {
                    //设置为上传为新标记
                    ((MarkDataInfo)mark).SelectData = _viewModel.MemberMarks.Where(m => m.SeqId == 0).FirstOrDefault();

                }
            }
        }
        /// <summary>
        /// 点击批量忽略标记
        /// </summary>
        private void ALLUpdate_Click(object sender, RoutedEventArgs e)
        {
            //判断有没有选中项
            if (IsSelected)
            {
                //遍历所有选中项
                foreach (var mark in this.listView.SelectedItems)
                {
                    //设置为忽略该标记
                    ((MarkDataInfo)mark).SelectData = _viewModel.MemberMarks.Where(m => m.SeqId == -1).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Reapplies the automatic Title and ShortTitle matching to all items, not only the
        /// selected ones, replacing manual choices.
        /// </summary>
        private void ALLMerge_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.loadMarkSelect();
        }

        /// <summary>
        /// Reloads the member marks first so the rematch uses the latest list.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RefreshMemberMarks();
            _viewModel.loadMarkSelect();
        }

        #endregion
    }
    /// <summary>
    /// 样例标记
    /// </summary>
    public class MarkDataInfo : IDataErrorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// SelectData starts null and must be set, by loadMarkSelect or the user, before
        /// uploads_Click allows an upload.
        /// </summary>
        public MarkDataInfo(JSON.GTA.Entity.Mark mark)
        {
            this.Mark = mark;
        }
        /// <summary>
        /// 实体
        /// </summary>
        public JSON.GTA.Entity.Mark Mark { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private MemberMark _SelectData;

        public MemberMark SelectData
        {
            get { return _SelectData; }
            set
            {
                if (_SelectData != value)
                {
                    _SelectData = value;
                    OnPropertyChanged("SelectData");
                }
            }
        }

        private string _message;
        /// <summary>
        /// 上传提示消息
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// Empty when SelectData is set; otherwise holds the single SelectData message, which
        /// uploads_Click treats as blocking.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = new List<string>();
                errors.Add(this["SelectData"]);
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }


        /// <summary>
        /// Only the SelectData key is validated; any other name returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectData":
                        {
                            if (this.SelectData == null)
                            {
                                return "操作项";
                            }
                        } break;
                }
                return string.Empty;
            }
        }
    }
}
