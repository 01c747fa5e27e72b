/*
 * Models a tree of search sections and products for binding to a view: each SearchItem keeps its
 * children in an observable collection and maintains each child's Parent link and CurrentShop
 * whenever the collection or the shop changes. Items also carry view flags, an optional load task
 * started by the shared Refresh command, context menu items and a product count that CountCalc
 * updates down the tree through the overridable Filter. StepBase is a separate abstract base for
 * steps linked forward through NextStep, with each next step pointing back through LastStep.
 */
using JSON.GTA.Commands;

using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 表示含有子分区或商品的搜索分区或商品
    /// </summary>
    public class SearchItem : INotifyPropertyChanged
    {
        /// <summary>
        /// 初始化搜索分区
        /// </summary>
        public SearchItem()
        {
            ChildNodes = new System.Collections.ObjectModel.ObservableCollection<SearchItem>();
            // Old items are handled before new ones, so on a replace the outgoing item loses its
            // Parent before the incoming item gains this node; removed items keep their
            // CurrentShop, only Parent is cleared.
            ChildNodes.CollectionChanged += (sender, e) =>
            {
                if (e.OldItems != null)
                {
                    //-与父级分区脱离关系
                    foreach (SearchItem searchItem in e.OldItems)
                    {
                        searchItem.Parent = null;
                    }
                }

                if (e.NewItems != null)
                {
                    //-与父级分区建立关系
                    foreach (SearchItem searchItem in e.NewItems)
                    {
                        searchItem.Parent = this;
                        // Assigning the shop goes through the child's setter, which cascades the
                        // same shop to the child's own descendants.
                        searchItem.CurrentShop = CurrentShop;
                    }
                }
                // Raised once per collection change, after the parent links have been updated, so
                // handlers see the final structure.
                OnChildNodesChanged();
            };
        }

        /// <summary>
        /// 子菜单集合改变时触发
        /// </summary>
        public event EventHandler ChildNodesChanged;

        /// <summary>
        /// 当子菜单集合改变时触发
        /// </summary>
        private void OnChildNodesChanged()
        {
            if (ChildNodesChanged != null)
                ChildNodesChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 获取父级分区
        /// </summary>
        public SearchItem Parent { get; private set; }

        /// <summary>
        /// 子菜单
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<SearchItem> _childNodes = null;

        /// <summary>
        /// 获取子菜单
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SearchItem> ChildNodes
        {
            get { return _childNodes; }
            protected set
            {
                // Reference comparison: assigning the collection already held does nothing,
                // including no notifications.
                if (_childNodes != value)
                {
                    #region 清除原有的子级分区对此分区的引用

                    // Old children are fully detached, both Parent and CurrentShop are cleared,
                    // unlike removal through the collection, which clears only Parent.
                    if (_childNodes != null)
                    {
                        foreach (SearchItem searchItem in _childNodes)
                        {
                            searchItem.Parent = null;
                            searchItem.CurrentShop = null;
                        }
                    }

                    #endregion
                    _childNodes = value;
                    // PropertyChanged fires before the new children are linked, so a listener
                    // reading their Parent at that moment still sees the old values.
                    OnPropertyChanged("ChildNodes");
                    #region 再次构建此分区对子级分区的引用

                    if (_childNodes != null)
                    {
                        foreach (SearchItem searchItem in _childNodes)
                        {
                            searchItem.Parent = this;
                            searchItem.CurrentShop = CurrentShop;
                        }
                    }

                    #endregion
                    OnChildNodesChanged();
                }
            }
        }
        #region 属性值改变通知

        /// <summary>
        /// 当属性值改变后触发
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 触发属性值改变通知
        /// </summary>
        /// <param name="propertyName">触发通知属性值改变的属性名称</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// 当前线程任务
        /// </summary>
        private JSON.GTA.Tasks.GTATask _task = null;
        /// <summary>
        /// 获取或者设置当前线程任务
        /// </summary>
        public JSON.GTA.Tasks.GTATask Task
        {
            get { return _task; }
            set
            {
                // Set by the Refresh command to whatever LoadDatas returns, which is null in this
                // base class.
                if (_task != value)
                {
                    _task = value;
                    OnPropertyChanged("Task");
                }
            }
        }

        /// <summary>
        /// 获取关联的对象
        /// </summary>
        public virtual object Tag { get; protected set; }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _isSelected = false;

        /// <summary>
        /// 获取或者设置是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// 是否展开当前节点子级
        /// </summary>
        private bool _isExpanded = true;

        /// <summary>
        /// 获取或者设置是否展开当前节点子级
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// 当前节点是否可见
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// 获取或者设置当前节点是否可见
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// 判断搜索项是否满足当前节点
        /// </summary>
        /// <param name="value">搜索项</param>
        /// <returns>满足返回True否则返回False</returns>
        public virtual bool Filter(Ali.Entity.AliProductItem value)
        {
            // The base node accepts every product, so CountCalc always counts at this level unless
            // a subclass narrows it.
            return true;
        }

        /// <summary>
        /// 是否加载数据
        /// </summary>
        private bool _isLoadDatas = true;

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="isRefresh">是否刷新</param>
        /// <returns>加载数据的线程任务</returns>
        protected virtual JSON.GTA.Tasks.GTATask LoadDatas(bool isRefresh)
        {
            // Returning null means executing Refresh on a base item stores a null Task.
            return null;
        }

        /// <summary>
        /// Execute handler of the static Refresh command; the command parameter is the item to
        /// reload, always with isRefresh set to true.
        /// </summary>
        private static void RefreshExecuted(SearchItem item)
        {
            item.Task = item.LoadDatas(true);
        }

        /// <summary>
        /// Can-execute handler; defers to CanRefreshDatas, which is false here, so Refresh is
        /// disabled unless a subclass overrides it.
        /// </summary>
        private static bool RefreshCanExecute(SearchItem item)
        {
            return item.CanRefreshDatas;
        }

        /// <summary>
        /// 获取是否可以刷新数据
        /// </summary>
        public virtual bool CanRefreshDatas
        {
            get { return false; }
        }

        /// <summary>
        /// 当前店铺
        /// </summary>
        private JSON.GTA.Entity.OnlineShop _currentShop;

        /// <summary>
        /// 获取或者设置当前店铺
        /// </summary>
        public virtual JSON.GTA.Entity.OnlineShop CurrentShop
        {
            get { return _currentShop; }
            set
            {
                // Only a changed shop is pushed down; each child's setter repeats this for its own
                // children, and the recursion stops at any node that already holds the same shop.
                if (_currentShop != value)
                {
                    _currentShop = value;
                    foreach (var item in this.ChildNodes)
                    {
                        item.CurrentShop = this.CurrentShop;
                    }
                }
            }
        }


        private bool _hasContextMenu;

        public bool HasContextMenu
        {
            get { return _hasContextMenu; }
            private set
            {
                if (_hasContextMenu != value)
                {
                    _hasContextMenu = value;
                    OnPropertyChanged("HasContextMenu");
                }
            }
        }

        private ContextMenuItem[] _contextMenuItems;
        public ContextMenuItem[] ContextMenuItems
        {
            get { return _contextMenuItems; }
            protected set
            {
                if (_contextMenuItems != value)
                {
                    _contextMenuItems = value;
                    // HasContextMenu is derived here and raises its own notification before
                    // ContextMenuItems does; a null or zero-length array both give false.
                    HasContextMenu = _contextMenuItems != null && _contextMenuItems.Length > 0;
                    OnPropertyChanged("ContextMenuItems");
                }
            }
        }


        /// <summary>
        /// Changed only through Interlocked calls, so increments and decrements from several
        /// threads are not lost.
        /// </summary>
        private int _count = 0;

        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// Adds or subtracts exactly one; there is no lower bound, so more removals than additions
        /// make the count negative.
        /// </summary>
        protected void SetCount(bool isAdd)
        {
            if (isAdd)
                System.Threading.Interlocked.Increment(ref this._count);
            else
                System.Threading.Interlocked.Decrement(ref this._count);
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Overwrites the count; used by CountClear with zero.
        /// </summary>
        protected void SetCount(int value)
        {
            System.Threading.Interlocked.Exchange(ref this._count, value);
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Example: a product passes the filters of the root and child A but not child B; root and
        /// A each gain one, A's children are then tested, while B and its whole subtree are
        /// skipped. Passing isAdd false walks the same path and subtracts one instead.
        /// </summary>
        public virtual void CountCalc(Ali.Entity.AliProductItem value, bool isAdd = true)
        {
            if (this.Filter(value))
            {
                SetCount(isAdd);
                if (ChildNodes != null)
                {
                    foreach (SearchItem item in ChildNodes)
                    {
                        item.CountCalc(value, isAdd);
                    }
                }
            }
        }

        /// <summary>
        /// Resets this node and every descendant to zero without consulting Filter, unlike
        /// CountCalc.
        /// </summary>
        public void CountClear()
        {
            SetCount(0);
            if (ChildNodes != null)
            {
                foreach (SearchItem item in ChildNodes)
                {
                    item.CountClear();
                }
            }
        }

        /// <summary>
        /// Starts true; nothing in this class reads it, it only stores the flag and notifies on
        /// change.
        /// </summary>
        public bool IsLoadDatas
        {
            get { return _isLoadDatas; }
            set
            {
                if (_isLoadDatas != value)
                {
                    _isLoadDatas = value;
                    OnPropertyChanged("IsLoadDatas");
                }
            }
        }
        /// <summary>
        /// One static command shared by all items; the target item arrives as the command parameter
        /// rather than being captured.
        /// </summary>
        public static RelayCommand<SearchItem> Refresh = new RelayCommand<SearchItem>(RefreshExecuted, RefreshCanExecute);
    }

    /// <summary>
    /// Base for steps chained in a forward list, each with a title fixed at construction.
    /// </summary>
    public abstract class StepBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private StepBase _nextStep = null;

        public string Title { get; private set; }

        public StepBase LastStep { get; private set; }
        public StepBase NextStep
        {
            get { return _nextStep; }
            set
            {
                _nextStep = value;
                // Only the new step gets its back-link; a step previously held in NextStep keeps
                // its LastStep pointing here, and assigning null leaves no back-link to update.
                if (value != null) value.LastStep = this;
            }
        }

        public StepBase(string title)
        {
            this.Title = title;
        }

        /// <summary>
        /// Each concrete step defines what running it does; the base class does not call it itself.
        /// </summary>
        public abstract void Activity();
    }
}
