/*
 * Replaces every value with one item the user picks from a list that is loaded asynchronously. The
 * constructor starts the first load through ThreadProxy. It also wires an optional Refresh
 * command, which reloads the list through the second delegate. When a load finishes, the callback
 * publishes the new Items. It then re-selects the earlier Argument by matching it with the compare
 * delegate. Setting Items or changing Argument runs BindArgument. That keeps Argument pointing at
 * an instance inside Items whenever the base validation accepts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;

using JSON.GTA.Commands;
using JSON.GTA.Utilities;

namespace JSON.GTA.BatchEditBase
{
    public class ComboProcessor<T> : ProcessorBase<T, T>
    {
        #region Field
        private Func<T, T, bool> _compare;
        private Func<IEnumerable<T>> _loadItems;
        private Func<IEnumerable<T>> _refreshItems;
        private SynchronizationContext _currentSynchronizationContext;

        /// <summary>
        /// Snapshot of Argument taken when a load starts. The callback uses it to find the matching
        /// item in the freshly loaded list.
        /// </summary>
        private T _argment;
        private IEnumerable<T> _items;
        private bool _isLoading = false;
        private bool _canRefresh;
        #endregion

        #region Constructor
        public ComboProcessor(Func<T, T, bool> compare, Func<IEnumerable<T>> loadItems, Func<IEnumerable<T>> refreshItems)
        {
            if (compare == null)
            {
                throw new ArgumentNullException("compare");
            }
            else
            {
                _compare = compare;
            }
            if (loadItems == null)
            {
                throw new ArgumentNullException("loadItems");
            }
            #region 初始化Item集合
            this._loadItems = loadItems;
            // Refresh is created only when a refresh delegate is given; otherwise the command
            // property stays null and CanRefresh stays false.
            this.CanRefresh = refreshItems != null;
            if (this.CanRefresh)
            {
                this._refreshItems = refreshItems;
                this.Refresh = new RelayCommandNoParameter(Refresh_Executed, Refresh_CanExecute);
            }
            this._currentSynchronizationContext = SynchronizationContext.Current;
            this.AsyncLoadItems(this._loadItems);
            #endregion
        }
        #endregion

        #region Method
        private void AsyncLoadItems(Func<IEnumerable<T>> func)
        {
            // Argument is saved before Items is replaced, because publishing new Items runs
            // BindArgument, which may overwrite Argument.
            this._argment = this.Argument;
            this.IsLoading = true;
            ThreadProxy.Execute<IEnumerable<T>>(func, LoadItemsCallback, null);
        }
        private void LoadItemsCallback(ThreadProxyCallbackResult result)
        {
            this.IsLoading = false;
            // The as cast leaves Items null when the result is not an IEnumerable<T>.
            this.Items = result.Result as IEnumerable<T>;
            // Forces WPF to re-query CanExecute, so Refresh becomes available again now that
            // IsLoading is false.
            CommandManager.InvalidateRequerySuggested();
            // With the default argument (default(T)), a reference-type T skips this re-selection,
            // and BindArgument alone decides.
            if (this._argment != null)
            {
                this.Argument = this.Items.FirstOrDefault(arg => this._compare(this._argment, arg));
            }
        }
        #endregion

        public override string Title
        {
            get { return lang.ProcessorComboTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "ComboProcessor"; }
        }

        protected override T Process(T value, T argument)
        {
            // The current value is ignored; every processed value becomes the selected item.
            return argument;
        }

        protected override T GetArgumentDefault()
        {
            return default(T);
        }

        #region Property
        private void BindArgument()
        {
            // This step runs only once a list exists and VerifyArgument reports no error,
            // signalled by an empty string.
            if (this.Items != null && this.VerifyArgument(this.Argument) == string.Empty)
            {
                try
                {
                    // Contains uses default equality, so an equal-by-compare copy is swapped for
                    // the list's own instance. For example, if Argument is a separate object equal
                    // to item B, it becomes B from Items.
                    if (!this.Items.Contains(this.Argument))
                    {
                        this.Argument = (from item in this.Items where this._compare(item, this.Argument) select item).First();
                    }
                }
                catch
                {
                    // First throws when nothing in Items matches, so this falls back to the first
                    // item. If Items is empty, it falls back to default(T).
                    this.Argument = this.Items.FirstOrDefault();
                }
            }
        }

        protected override void OnArgumentChanged()
        {
            base.OnArgumentChanged();
            this.BindArgument();
        }
        /// <summary>
        /// 数据源
        /// </summary>
        public IEnumerable<T> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // The check is by reference, so assigning the same collection again raises no
                // change notification and does not rebind.
                if (this._items != value)
                {
                    this._items = value;
                    this.OnPropertyChanged("Items");
                    this.BindArgument();
                }
            }
        }
        /// <summary>
        /// 加载中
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
        /// <summary>
        /// 能否刷新
        /// </summary>
        public bool CanRefresh
        {
            get { return _canRefresh; }
            set
            {
                if (this._canRefresh != value)
                {
                    this._canRefresh = value;
                    this.OnPropertyChanged("CanRefresh");
                }
            }
        }
        /// <summary>
        /// 刷新命令
        /// </summary>
        public RelayCommandNoParameter Refresh { get; private set; }
        private void Refresh_Executed()
        {
            this.AsyncLoadItems(this._refreshItems);
        }
        private bool Refresh_CanExecute()
        {
            // Blocks a new refresh while a load is still running.
            return this.CanRefresh && !this.IsLoading;
        }
        #endregion
    }
}
