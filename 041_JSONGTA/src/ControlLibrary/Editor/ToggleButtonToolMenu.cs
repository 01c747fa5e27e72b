using System;
using System.Windows.Forms;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 开关按钮工具菜单项：IsChecked 由查询（Query）得到，执行时切换
    /// </summary>
    public class ToggleButtonToolMenu : ButtonToolMenu, IToolMenuQuery
    {
        private bool _isChecked;

        public ToggleButtonToolMenu(string commandName, string name = null, string tooltip = null, Keys keyGesture = Keys.None, object parameter = null, ShowType showType = ShowType.Image)
            : base(commandName, name, tooltip, keyGesture, parameter, showType)
        {
        }

        public override string DataTemplateKey
        {
            get { return "ToggleButtonToolMenuTemplate"; }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public event EventHandler<QueryEventArgs> Query;

        /// <summary>
        /// 查询状态；处理者给出的 Value 不是 bool 时视为未选中
        /// </summary>
        public void OnQuery()
        {
            var handler = Query;
            if (handler != null)
            {
                var e = new QueryEventArgs(this);
                handler(this, e);
                IsChecked = e.Value is bool && (bool)e.Value;
            }
        }
    }
}
