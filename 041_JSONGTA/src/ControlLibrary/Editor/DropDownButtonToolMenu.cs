/*
 * Defines an image-style tool menu button that carries a list of options, a default option and a
 * selected option. The constructor fixes the options and derives HasOption and DefaultOption from
 * them. The selection changes either when it is set directly or when OnQuery asks the Query
 * subscribers for the current value. Subscriptions are kept with a lock-free compare-and-swap
 * loop.
 */
using System;
using System.Windows.Forms;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 下拉按钮工具菜单项。
    /// </summary>
    internal class DropDownButtonToolMenu : ButtonToolMenu, IToolMenuQuery
    {
        private ToolMenuOption _selectedOption;

        public DropDownButtonToolMenu(string commandName, string name = null, string tooltip = null, Keys keyGesture = Keys.None,
            ToolMenuOption[] options = null, ToolMenuOption defaultOption = null)
            : base(commandName, name, tooltip, keyGesture, null, ShowType.Image)
        {
            Options = options;
            // True only for a non-null, non-empty array.
            HasOption = Options != null && Options.Length > 0;

            // An explicit default wins. Otherwise the first option is used, so options {A, B} with
            // no default give A. With no options, DefaultOption stays null. SelectedOption is not
            // set here and starts as null.
            if (defaultOption != null)
            {
                DefaultOption = defaultOption;
            }
            else if (HasOption == true)
            {
                DefaultOption = Options[0];
            }
        }

        /// <summary>
        /// 获取可用选项。
        /// </summary>
        public ToolMenuOption[] Options
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取或设置选定的选项。
        /// </summary>
        public ToolMenuOption SelectedOption
        {
            get
            {
                return _selectedOption;
            }
            set
            {
                // A notification is raised only when the value actually changes.
                if (_selectedOption != value)
                {
                    _selectedOption = value;
                    OnPropertyChanged("SelectedOption");
                }
            }
        }

        /// <summary>
        /// 获取默认的选项。
        /// </summary>
        public ToolMenuOption DefaultOption
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取是否有选项。
        /// </summary>
        public bool HasOption
        {
            get;
            private set;
        }

        #region Query
        private EventHandler<QueryEventArgs> _query;

        /// <summary>
        ///     查询该工具菜单项。
        /// </summary>
        public event EventHandler<QueryEventArgs> Query
        {
            // The new combined delegate is installed only if _query still holds the value that was
            // read; otherwise the attempt repeats with the newer value.
            add
            {
                EventHandler<QueryEventArgs> preHandler = _query;
                EventHandler<QueryEventArgs> oldHandler;

                do
                {
                    oldHandler = preHandler;
                    EventHandler<QueryEventArgs> newHandler = oldHandler;
                    newHandler += value;
                    preHandler = System.Threading.Interlocked.CompareExchange(ref _query, newHandler, oldHandler);
                }
                while (preHandler != oldHandler);
            }
            remove
            {
                EventHandler<QueryEventArgs> preHandler = _query;
                EventHandler<QueryEventArgs> oldHandler;

                do
                {
                    oldHandler = preHandler;
                    EventHandler<QueryEventArgs> newHandler = oldHandler;
                    newHandler -= value;
                    preHandler = System.Threading.Interlocked.CompareExchange(ref _query, newHandler, oldHandler);
                }
                while (preHandler != oldHandler);
            }
        }
        #endregion

        /// <summary>
        /// 响应查询事件。
        /// </summary>
        public void OnQuery()
        {
            // With no subscribers, the selection is left unchanged. Otherwise the handlers fill
            // e.Value, and a null or non-ToolMenuOption value clears SelectedOption to null.
            if (_query != null)
            {
                QueryEventArgs e = new QueryEventArgs(this);
                _query(this, e);
                SelectedOption = e.Value as ToolMenuOption;
            }
        }
    }
}
