using System;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 工具菜单执行事件参数
    /// </summary>
    public class ExecuteEventArgs : EventArgs
    {
        public ExecuteEventArgs(IToolMenu owner, object parameter)
        {
            Owner = owner;
            Parameter = parameter;
        }

        /// <summary>
        /// 执行的工具菜单
        /// </summary>
        public IToolMenu Owner { get; private set; }

        /// <summary>
        /// 参数
        /// </summary>
        public object Parameter { get; private set; }
    }

    /// <summary>
    /// 工具菜单是否可执行事件参数；CanExecute 默认为 true
    /// </summary>
    public class CanExecuteEventArgs : EventArgs
    {
        public CanExecuteEventArgs(IToolMenu owner, object parameter)
        {
            Owner = owner;
            Parameter = parameter;
            CanExecute = true;
        }

        public IToolMenu Owner { get; private set; }

        public object Parameter { get; private set; }

        /// <summary>
        /// 是否可执行
        /// </summary>
        public bool CanExecute { get; set; }
    }

    /// <summary>
    /// 查询工具菜单状态事件参数，处理者把状态写入 Value
    /// </summary>
    public class QueryEventArgs : EventArgs
    {
        public QueryEventArgs(IToolMenu owner)
        {
            Owner = owner;
        }

        public IToolMenu Owner { get; private set; }

        /// <summary>
        /// 查询结果
        /// </summary>
        public object Value { get; set; }
    }

    /// <summary>
    /// 插入html事件参数：处理者给出要插入的html，或取消
    /// </summary>
    public class InsetHtmlEventArgs : EventArgs
    {
        /// <summary>
        /// 要插入的html
        /// </summary>
        public string InsetHtml { get; set; }

        /// <summary>
        /// 是否取消插入
        /// </summary>
        public bool IsCancel { get; set; }
    }
}
