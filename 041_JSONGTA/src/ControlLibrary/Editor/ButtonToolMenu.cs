using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 按钮工具菜单项：执行时触发 Executed，参数为执行时给的参数，没有时为构造时给的参数
    /// </summary>
    public class ButtonToolMenu : IToolMenu, IKey, IParameter
    {
        private bool _isEnabled = true;

        public ButtonToolMenu(string commandName, string name = null, string tooltip = null, Keys keyGesture = Keys.None, object parameter = null, ShowType showType = ShowType.Image)
        {
            CommandName = commandName;
            Name = name ?? commandName;
            ToolTip = tooltip;
            KeyGesture = keyGesture;
            Value = parameter;
            ShowType = showType;
        }

        public string CommandName { get; private set; }

        public string Name { get; private set; }

        public string ToolTip { get; private set; }

        /// <summary>
        /// 快捷键
        /// </summary>
        public Keys KeyGesture { get; private set; }

        /// <summary>
        /// 显示为图片或文字
        /// </summary>
        public ShowType ShowType { get; private set; }

        /// <summary>
        /// 构造时给的参数
        /// </summary>
        public object Value { get; private set; }

        public virtual string DataTemplateKey
        {
            get { return "ButtonToolMenuTemplate"; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                    OnCanExecuteChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<CanExecuteEventArgs> CanExecuted;

        public event EventHandler<ExecuteEventArgs> Executed;

        public event EventHandler ExecutedCallback;

        public event EventHandler CanExecuteChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            if (!IsEnabled)
            {
                return false;
            }
            var e = new CanExecuteEventArgs(this, parameter ?? Value);
            var handler = CanExecuted;
            if (handler != null)
            {
                handler(this, e);
            }
            return e.CanExecute;
        }

        public virtual void Execute(object parameter)
        {
            var handler = Executed;
            if (handler != null)
            {
                handler(this, new ExecuteEventArgs(this, parameter ?? Value));
            }
            var callback = ExecutedCallback;
            if (callback != null)
            {
                callback(this, EventArgs.Empty);
            }
        }
    }
}
