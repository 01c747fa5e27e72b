/*
 * Holds a processor whose argument is picked from a list that is loaded through
 * ThreadProxy.Execute, and whose processing replaces each value with the picked argument. The
 * constructor requires compare and loadItems and creates the Refresh command only when
 * refreshItems is given, then starts the first load. AsyncLoadItems takes a snapshot of the
 * current Argument and sets IsLoading before it hands the loader to ThreadProxy. LoadItemsCallback
 * then stores Items, asks WPF to requery commands and selects the loaded item that compare matches
 * to the snapshot. Both a new Items sequence and a changed Argument run BindArgument, which moves
 * the argument onto a matching element of Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Commands;
using System.Collections;
using JSON.GTA.Utilities;
using System.Windows.Input;
using System.Threading;

namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// 下拉动态加载的处理器
    /// </summary>
    public class ComboProcessor<T> : ProcessorBase<T, T>
    {
        public ComboProcessor(Func<T, T, bool> compare, Func<IEnumerable<T>> loadItems, Func<IEnumerable<T>> refreshItems)
        {
            // compare is the equality test used to match the argument against loaded items, both
            // here and in BindArgument.
            if (compare != null)
                _compare = compare;
            else
                throw new ArgumentNullException("compare");

            if (loadItems == null)
                throw new ArgumentNullException("loadItems");

            _loadItems = loadItems;
            // Without refreshItems, CanRefresh stays false and Refresh stays null.
            this.CanRefresh = refreshItems != null;
            if (this.CanRefresh)
            {
                _refreshItems = refreshItems;
                this.Refresh = new RelayCommandNoParameter(Refresh_Executed, Refresh_CanExecute);
            }
            //记录当前线程
            this._currentSynchronizationContext = System.Threading.SynchronizationContext.Current;

            // Loading starts at construction, so Items is null until LoadItemsCallback assigns it.
            AsyncLoadItems(_loadItems);
        }
        /// <summary>
        /// 异步加载数据源
        /// </summary>
        private void AsyncLoadItems(Func<IEnumerable<T>> func)
        {
            //保存快照
            _argment = this.Argument;
            // While IsLoading is true, Refresh_CanExecute returns false, so a second load cannot
            // start through the command.
            this.IsLoading = true;

            ThreadProxy.Execute<IEnumerable<T>>(func, this.LoadItemsCallback);
        }
        private void LoadItemsCallback(ThreadProxyCallbackResult result)
        {
            this.IsLoading = false;
            // The as cast yields null when the result is not an IEnumerable<T>, and the Items
            // setter then runs BindArgument.
            this.Items = result.Result as IEnumerable<T>;
            // Makes WPF query CanExecute again, so Refresh becomes enabled now that IsLoading is
            // false.
            CommandManager.InvalidateRequerySuggested();

            // The snapshot is replaced by the first loaded item that compare deems equal to it, or
            // by default(T) when no item matches.
            if (_argment != null)
            {
                this.Argument = this.Items.FirstOrDefault(arg => _compare(_argment, arg));
            }

        }
        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return lang.ProcessorComboTitle; }
        }
        /// <summary>
        /// 模板key
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "ComboProcessor"; }
        }
        /// <summary>
        /// 处理方法
        /// </summary>
        protected override T Process(T value, T argument)
        {
            // The incoming value is ignored and every value becomes the selected argument.
            return argument;
        }
        /// <summary>
        /// 参数默认值
        /// </summary>
        protected override T GetArgumentDefault()
        {
            return default(T);
        }

        private Func<IEnumerable<T>> _loadItems;
        private Func<T, T, bool> _compare;
        private Func<IEnumerable<T>> _refreshItems;
        private SynchronizationContext _currentSynchronizationContext;
        private T _argment;
        /// <summary>
        /// 绑定参数
        /// </summary>
        private void BindArgument()
        {
            // Binding runs only once Items is loaded and VerifyArgument returns an empty string,
            // which means no error.
            if (Items != null && VerifyArgument(Argument) == string.Empty)
            {
                try
                {
                    // When the argument is not itself an element, First picks the item that
                    // compare matches. If nothing matches, First throws and the catch falls back
                    // to the first item, or default(T) for an empty list.
                    if (!Items.Contains(this.Argument))
                        this.Argument = Items.First(item => _compare(item, this.Argument));
                }
                catch
                {
                    this.Argument = Items.FirstOrDefault();
                }
            }
        }
        /// <summary>
        /// 参数发生改变
        /// </summary>
        protected override void OnArgumentChanged()
        {
            base.OnArgumentChanged();
            // After the base handling, the argument is moved onto an element of Items.
            BindArgument();
        }
        private IEnumerable<T> _items;
        /// <summary>
        /// 数据源
        /// </summary>
        public IEnumerable<T> Items
        {
            get { return _items; }
            set
            {
                // When T is a reference type, assigning the same sequence instance again changes
                // nothing and does not rebind.
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                    //如果在Argument没有绑定数据，那么绑定它
                    BindArgument();
                }
            }
        }
        /// <summary>
        /// 重新加载数据源命令
        /// </summary>
        public RelayCommandNoParameter Refresh { get; private set; }

        private bool _isLoading;
        /// <summary>
        /// 正在加载
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        private bool _canRefresh;
        /// <summary>
        /// 是否可以刷新
        /// </summary>
        public bool CanRefresh
        {
            get { return _canRefresh; }
            set
            {
                if (_canRefresh != value)
                {
                    _canRefresh = value;
                    OnPropertyChanged("CanRefresh");
                }
            }
        }
        /// <summary>
        /// Refresh reloads through refreshItems, using the same snapshot and callback path as the
        /// first load.
        /// </summary>
        private void Refresh_Executed()
        {
            AsyncLoadItems(_refreshItems);
        }
        private bool Refresh_CanExecute()
        {
            // The command is enabled only when refreshing is configured and no load is in
            // progress.
            return this.CanRefresh && IsLoading == false;
        }
    }
}
