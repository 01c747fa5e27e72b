using System.Windows.Input;

namespace JSON.GTA.Commands
{
    /// <summary>
    /// 各处共用的路由命令
    /// </summary>
    public static class CommonCommands
    {
        /// <summary>
        /// 在文本框中插入当前日期
        /// </summary>
        public static readonly RoutedUICommand InsertDate = new RoutedUICommand("插入日期", "InsertDate", typeof(CommonCommands));
    }
}
