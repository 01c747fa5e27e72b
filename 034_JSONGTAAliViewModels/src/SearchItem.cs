/*
 * Provides a tree of observable search nodes for data binding, where each node tracks its
 * children, its parent and a shared CurrentShop value, and keeps a Count of products accepted by
 * its Filter. Adding a child links it to its parent and copies the parent's shop to it, and
 * setting CurrentShop on a node passes the value down the subtree. CountCalc walks down from a
 * node and adjusts counts only along branches whose Filter accepts the product, while CountClear
 * sets a whole subtree back to zero. Subclasses supply Filter, LoadDatas and CanRefreshDatas, and
 * the static Refresh command stores the task from LoadDatas(true) in Task.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Commands;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.ViewModels
{
    public class SearchItem : INotifyPropertyChanged
    {
        /// <summary>
        /// New nodes start expanded, visible and with IsLoadDatas set to true.
        /// </summary>
        private bool _isExpanded = true;
        private bool _isVisible = true;
        private bool _isLoadDatas = true;

        public SearchItem()
        {
            ChildNodes = new ObservableCollection<SearchItem>();
            // The handler is attached to this first collection, so children later added to it get
            // their Parent and CurrentShop set automatically.
            ChildNodes.CollectionChanged += ChildNodes_CollectionChanged;
        }

        private void ChildNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed children lose their Parent link, but their CurrentShop is left as it was.
            if (e.OldItems != null)
            {
                foreach (SearchItem item in e.OldItems)
                {
                    item.Parent = null;
                }
            }
            if (e.NewItems != null)
            {
                foreach (SearchItem item in e.NewItems)
                {
                    item.Parent = this;
                    // Assigning CurrentShop on the new child also passes the shop down to that
                    // child's own children through its setter.
                    item.CurrentShop = CurrentShop;
                }
            }
            // Raised once per collection change, after both the removed and the added items have
            // been handled.
            OnChildNodesChanged();
        }

        public event EventHandler ChildNodesChanged;

        private void OnChildNodesChanged()
        {
            if (ChildNodesChanged != null)
            {
                ChildNodesChanged(this, EventArgs.Empty);
            }
        }

        public SearchItem Parent { get; private set; }

        private ObservableCollection<SearchItem> _childNodes;
        public ObservableCollection<SearchItem> ChildNodes
        {
            get { return _childNodes; }
            // Children of the old collection have Parent and CurrentShop cleared, then children of
            // the new collection are linked to this node and take its shop. Nothing happens if the
            // same instance is assigned again.
            protected set
            {
                if (!ReferenceEquals(_childNodes, value))
                {
                    if (_childNodes != null)
                    {
                        foreach (SearchItem item in _childNodes)
                        {
                            item.Parent = null;
                            item.CurrentShop = null;
                        }
                    }
                    _childNodes = value;
                    OnPropertyChanged("ChildNodes");
                    if (_childNodes != null)
                    {
                        foreach (SearchItem item in _childNodes)
                        {
                            item.Parent = this;
                            item.CurrentShop = CurrentShop;
                        }
                    }
                    OnChildNodesChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Holds the task returned by the last Refresh. In the base class this is null.
        /// </summary>
        private Tasks.GTATask _task;
        public Tasks.GTATask Task
        {
            get { return _task; }
            set
            {
                if (!ReferenceEquals(_task, value))
                {
                    _task = value;
                    OnPropertyChanged("Task");
                }
            }
        }

        public virtual object Tag { get; protected set; }

        private bool _isSelected;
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
        /// The base node accepts every product, so CountCalc always counts it and always visits its
        /// children.
        /// </summary>
        public virtual bool Filter(AliProduct value)
        {
            return true;
        }

        /// <summary>
        /// isRefresh is true when this is called from the Refresh command.
        /// </summary>
        protected virtual Tasks.GTATask LoadDatas(bool isRefresh)
        {
            return null;
        }

        private static void RefreshExecuted(SearchItem item)
        {
            item.Task = item.LoadDatas(true);
        }

        private static bool RefreshCanExecute(SearchItem item)
        {
            return item.CanRefreshDatas;
        }

        /// <summary>
        /// A single static command shared by all nodes, with the target node passed as the command
        /// parameter. For the base class CanRefreshDatas is false, so the command cannot run.
        /// </summary>
        public static RelayCommand<SearchItem> Refresh = new RelayCommand<SearchItem>(RefreshExecuted, RefreshCanExecute);

        public virtual bool CanRefreshDatas { get { return false; } }

        private ONLINE_SHOP _currentShop;
        /// <summary>
        /// Values are compared by reference. When the value changes, it is pushed recursively to
        /// every child, and no PropertyChanged notification is raised.
        /// </summary>
        public virtual ONLINE_SHOP CurrentShop
        {
            get { return this._currentShop; }
            set
            {
                if (!ReferenceEquals(_currentShop, value))
                {
                    _currentShop = value;
                    foreach (SearchItem item in ChildNodes)
                    {
                        item.CurrentShop = CurrentShop;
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
                if (!ReferenceEquals(_contextMenuItems, value))
                {
                    _contextMenuItems = value;
                    // HasContextMenu is true only for a non-null, non-empty array, and its
                    // notification is raised before the one for ContextMenuItems.
                    HasContextMenu = _contextMenuItems != null && _contextMenuItems.Length > 0;
                    OnPropertyChanged("ContextMenuItems");
                }
            }
        }

        private int _count;
        public int Count { get { return _count; } }

        /// <summary>
        /// Interlocked keeps concurrent increments and decrements from losing updates. The Count
        /// notification is raised on the calling thread.
        /// </summary>
        protected void SetCount(bool isAdd)
        {
            if (isAdd)
            {
                System.Threading.Interlocked.Increment(ref _count);
            }
            else
            {
                System.Threading.Interlocked.Decrement(ref _count);
            }
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Replaces the count without checking the old value, so a notification is raised even when
        /// the value is unchanged.
        /// </summary>
        protected void SetCount(int value)
        {
            System.Threading.Interlocked.Exchange(ref _count, value);
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Example: a product accepted by the root and by child A but rejected by child B adds 1 to
        /// the root and to A, while B and all of B's descendants are skipped. Calling it again with
        /// isAdd false on the same product undoes that change.
        /// </summary>
        public virtual void CountCalc(AliProduct value, bool isAdd = true)
        {
            if (Filter(value))
            {
                this.SetCount(isAdd);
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
        /// Resets the whole subtree to zero without consulting Filter, and raises a Count
        /// notification on each node.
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
        /// This flag is only stored and announced to bindings. Nothing in this class reads it.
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
    }

    class LoadingSearchItem : SearchItem
    {
        /// <summary>
        /// The constructor is private, so only code inside this class can create instances, with
        /// Tag set to a value from Lang.
        /// </summary>
        private LoadingSearchItem()
        {
            Tag = Lang.LoadingSearchItemTag;
        }
    }
}
