/*
 * Manages two buyer blacklists in one window: a personal list of MyBlackList rows and a cloud list
 * of AllBlackList rows. The nested view model is the DataContext. It takes the master lists from
 * an ErpMethods instance and exposes filtered copies as Datas1 and Datas. It also starts loads,
 * removals and additions through ThreadProxy.Execute. Every such operation sets IsWaiting and
 * WaitMessage first and clears them in its callback, which on success re-runs SearchTextConvert so
 * the bound lists are rebuilt from whatever erpMethods holds at that moment. The window's click
 * handlers only collect rows from hyperlink tags or list selections, ask the user to confirm, and
 * call the view model.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 黑名单管理
    /// </summary>
    public partial class BlackListManage : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// 黑名单类型
        /// </summary>
        public enum BlackListCategory
        {
            /// <summary>
            /// 我的黑名单
            /// </summary>
            [Display(Name = "我的黑名单")]
            MyBlack,
            /// <summary>
            /// 云黑名单
            /// </summary>
            [Display(Name = "云黑名单")]
            AllBlack
        }

        /// <summary>
        /// 黑名单管理视图状态
        /// </summary>
        public class BlackListManageViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing store for the explicitly implemented PropertyChanged event; handlers added
            /// through the add and remove accessors are combined here and invoked by
            /// OnPropertyChanged.
            /// </summary>
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            private string _searchText;
            /// <summary>
            /// Filtered view of erpMethods.Datas1 that SearchTextConvert replaces; it is a separate
            /// list only while a search is active, otherwise it is the same instance as the master
            /// list.
            /// </summary>
            private List<MyBlackList> _datas1;
            private List<AllBlackList> _datas;
            private bool _isWaiting;
            private string _waitMessage;
            private BlackListCategory[] _categorys;
            /// <summary>
            /// Starts at MyBlack, the enum's default value, so selecting MyBlack for the first time
            /// changes nothing and loads nothing; the constructor loads that list itself.
            /// </summary>
            private BlackListCategory _selectCategory;

            /// <summary>
            /// 属性值更改时发生。
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            /// <summary>
            /// 属性改变的事件触发
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// 查询文本
            /// </summary>
            public string SearchText
            {
                get { return this._searchText; }
                set
                {
                    // Only a changed string triggers a refilter; setting the same text again
                    // neither notifies nor calls SearchTextConvert.
                    if (_searchText != value)
                    {
                        _searchText = value;
                        OnPropertyChanged("SearchText");
                        SearchTextConvert();
                    }
                }
            }

            /// <summary>
            /// 黑名单数据集1
            /// </summary>
            public List<MyBlackList> Datas1
            {
                get
                {
                    return _datas1;
                }

                set
                {
                    // Compared by reference: assigning the same list instance raises no
                    // PropertyChanged, so bindings refresh only when a different list object is
                    // assigned, as SearchTextConvert does while a search is active.
                    if (_datas1 != value)
                    {
                        _datas1 = value;
                        OnPropertyChanged("Datas1");
                    }
                }
            }

            /// <summary>
            /// 黑名单数据集
            /// </summary>
            public List<AllBlackList> Datas
            {
                get
                {
                    return _datas;
                }

                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            /// <summary>
            ///  是否正在加载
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

            /// <summary>
            /// 加载信息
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
            /// 黑名单类型集合
            /// </summary>
            public BlackListCategory[] Categorys
            {
                get { return _categorys; }
                set
                {
                    if (_categorys != value)
                    {
                        _categorys = value;
                        OnPropertyChanged("Categorys");
                    }
                }
            }

            /// <summary>
            /// 当前选择的类型
            /// </summary>
            public BlackListCategory SelectCategory
            {
                get { return _selectCategory; }
                set
                {
                    // Changing the category reloads that category from its source: MyBlack runs
                    // Myload and AllBlack runs Allload, while both bound lists keep their last
                    // contents until the callback.
                    if (_selectCategory != value)
                    {
                        _selectCategory = value;
                        OnPropertyChanged("SelectCategory");
                        LoadDatas();
                    }
                }
            }

            /// <summary>
            /// 黑名单方法
            /// </summary>
            public ErpMethods erpMethods { get; set; }

            /// <summary>
            /// 构造方法
            /// </summary>
            public BlackListManageViewModel()
            {
                // erpMethods must exist before the master lists are read on the next two lines;
                // Myload then starts the first load for MyBlack, because SelectCategory already
                // holds that value and its setter would not trigger a load.
                erpMethods = ErpMethods.CreateInstance();
                Datas1 = erpMethods.Datas1;
                Datas = erpMethods.Datas;
                Categorys = new BlackListCategory[] { BlackListCategory.MyBlack, BlackListCategory.AllBlack };
                Myload();
            }

            /// <summary>
            /// 查询文本转换
            /// </summary>
            public void SearchTextConvert()
            {
                // Null or whitespace-only text counts as no search and restores the master lists.
                // Otherwise each list keeps the rows whose BuyerLoginId contains the text, matched
                // case-sensitively: searching "ab" keeps "xabz" but drops "xABz". Both lists are
                // filtered whichever category is selected.
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    Datas1 = erpMethods.Datas1.Where(i => i.BuyerLoginId.Contains(SearchText)).ToList();
                    Datas = erpMethods.Datas.Where(i => i.BuyerLoginId.Contains(SearchText)).ToList();
                }
                else
                {
                    Datas1 = erpMethods.Datas1;
                    Datas = erpMethods.Datas;
                }
            }

            /// <summary>
            /// 重载筛选名单
            /// </summary>
            private void LoadDatas()
            {
                switch (SelectCategory)
                {
                    case BlackListCategory.MyBlack:
                        Myload();
                        break;
                    case BlackListCategory.AllBlack:
                        Allload();
                        break;
                }
            }

            /// <summary>
            /// 加载云黑名单
            /// </summary>
            public void Allload()
            {
                // Shows the wait state before the fetch starts; CallbackMethod clears it whether
                // or not the fetch failed.
                IsWaiting = true;
                WaitMessage = "加载数据中...";
                // The callback does not receive the rows; on success it rebuilds the bound lists
                // from erpMethods through SearchTextConvert.
                ThreadProxy.Execute(erpMethods.GetAllBlackList, CallbackMethod);
            }

            /// <summary>
            /// 加载黑名单
            /// </summary>
            public void Myload()
            {
                IsWaiting = true;
                WaitMessage = "加载数据中...";
                // Same sequence as Allload, but fetches the personal list with GetMyBlackList and
                // shares CallbackMethod.
                ThreadProxy.Execute(erpMethods.GetMyBlackList, CallbackMethod);
            }

            /// <summary>
            /// 加载黑名单后回调方法
            /// </summary>
            /// <param name="obj"></param>
            private void CallbackMethod(ThreadProxyCallbackResult obj)
            {
                // The wait state is cleared first so it is reset even when an error message is
                // shown; on success the current search is reapplied, so new data appears already
                // filtered.
                IsWaiting = false;
                WaitMessage = "";
                if (!obj.HasError)
                {
                    SearchTextConvert();
                }
                else
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            }

            /// <summary>
            /// 移除黑名单
            /// </summary>
            /// <param name="ids">黑名单ids</param>
            public void DeleteBlackList(string[] ids)
            {
                // The ids go unchanged to erpMethods.DeleteBlackList; removing a single row passes
                // a one-element array.
                IsWaiting = true;
                WaitMessage = "正在移除我的黑名单...";
                ThreadProxy.Execute(erpMethods.DeleteBlackList, ids, DeleteBlackListCallbackMethod);
            }

            /// <summary>
            /// 移除黑名单回调方法
            /// </summary>
            /// <param name="obj"></param>
            private void DeleteBlackListCallbackMethod(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                WaitMessage = "";
                // After a successful removal no reload starts: the lists are only re-filtered from
                // erpMethods, so the rows shown reflect whatever DeleteBlackList left there.
                if (!obj.HasError)
                {
                    SearchTextConvert();
                    return;
                }
                else
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            }

            /// <summary>
            /// 添加黑名单
            /// </summary>
            /// <param name="allBlackLists"></param>
            /// <param name="reason"></param>
            public void AddBlackList(AllBlackList[] allBlackLists, string reason)
            {
                IsWaiting = true;
                WaitMessage = "正在加入黑名单...";
                // Packs everything into the single argument that ThreadProxy.Execute passes on:
                // Item1 is the shared reason and Item2 holds one (BuyerLoginId, PlatFormType) pair
                // per row, so adding two rows with reason r gives (r, [(id1, p1), (id2, p2)]).
                var tuple = new Tuple<string, ArrayList>(reason, new ArrayList());
                foreach (var item in allBlackLists)
                {
                    tuple.Item2.Add(new Tuple<string, string>(item.BuyerLoginId, item.PlatFormType));
                }
                ThreadProxy.Execute(erpMethods.AddBlackList, tuple, AddBlackListCallbackMethod);
            }

            /// <summary>
            /// 添加黑名单回调方法
            /// </summary>
            /// <param name="obj"></param>
            private void AddBlackListCallbackMethod(ThreadProxyCallbackResult obj)
            {
                // Same handling as the removal callback: the wait state is cleared, then the lists
                // are re-filtered on success or the error message is shown.
                IsWaiting = false;
                WaitMessage = "";
                if (!obj.HasError)
                {
                    SearchTextConvert();
                    return;
                }
                else
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
            }


        }

        /// <summary>
        /// Same instance as DataContext, kept so the click handlers can call the view model
        /// directly.
        /// </summary>
        BlackListManageViewModel viewModel;

        /// <summary>
        /// 构造方法
        /// </summary>
        public BlackListManage()
        {
            InitializeComponent();
            // The view model's constructor already starts loading the personal blacklist, so
            // loading begins as soon as the window is built.
            this.DataContext = viewModel = new BlackListManageViewModel();
        }

        /// <summary>
        /// 移除黑名单点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveBlackList_Click(object sender, RoutedEventArgs e)
        {
            // The row comes from the clicked Hyperlink's Tag and is read only after the user
            // confirms.
            if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo("是否确认移除黑名单?", null))
            {
                var item = (sender as Hyperlink).Tag as MyBlackList;
                viewModel.DeleteBlackList(new string[] { item.Id });
            }
        }

        /// <summary>
        /// 移除黑名单点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveBlackLists_Click(object sender, RoutedEventArgs e)
        {
            // Works on listView's selection; OfType keeps only MyBlackList rows, so any other
            // selected items are left out of the id array.
            if (listView.SelectedItems != null && listView.SelectedItems.Count > 0)
            {
                if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo("是否确认移除所选择的黑名单?", null))
                {
                    var ids = listView.SelectedItems.OfType<MyBlackList>().Select(o => o.Id);
                    viewModel.DeleteBlackList(ids.ToArray());
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("选择移除的数据为空");
            }
        }

        /// <summary>
        /// 全选按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so an indeterminate (null) check box is treated like an
            // unchecked one and clears the selection.
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// 全选按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAll1_Click(object sender, RoutedEventArgs e)
        {
            // Same as SelectAll_Click but for listView1, the list whose selection
            // AddMyBlackLists_Click reads.
            if ((sender as CheckBox).IsChecked == true)
            {
                listView1.SelectAll();
            }
            else
            {
                listView1.UnselectAll();
            }
        }

        /// <summary>
        /// 加入我的黑名单点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddMyBlackList_Click(object sender, RoutedEventArgs e)
        {
            // The reason is read from the dialog's _why text box after the dialog closes, and only
            // when it returned true; cancelling or closing adds nothing.
            var addMyBlackList = new AddMyBlackList();
            bool? dialogResult = addMyBlackList.ShowDialog();
            if (dialogResult == true)
            {
                var item = (sender as Hyperlink).Tag as AllBlackList;
                viewModel.AddBlackList(new AllBlackList[] { item }, addMyBlackList._why.Text);
            }
        }

        /// <summary>
        /// 加入我的黑名单批量点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddMyBlackLists_Click(object sender, RoutedEventArgs e)
        {
            if (listView1.SelectedItems != null && listView1.SelectedItems.Count > 0)
            {
                var addMyBlackList = new AddMyBlackList();
                bool? dialogResult = addMyBlackList.ShowDialog();
                if (dialogResult == true)
                {
                    // The size limit is checked after the reason dialog: up to 150 selected rows
                    // are accepted, while 151 or more are rejected with a message and nothing is
                    // added.
                    if (listView1.SelectedItems.OfType<AllBlackList>().ToArray().Count() > 150)
                    {
                        MessageBoxHelper.ShowMessage("请选择少于150条的数据进行处理");
                        return;
                    }

                    viewModel.AddBlackList(listView1.SelectedItems.OfType<AllBlackList>().ToArray(), addMyBlackList._why.Text);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("选择的数据为空");
            }
        }

        /// <summary>
        /// 查询文本改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change re-filters both lists through the SearchText setter.
            viewModel.SearchText = (sender as TextBox).Text;
        }
    }
}
