/*
 * A menu used as a toolbar of ToolButton items, tied through WindowTab to the window tab whose
 * shortcut keys the buttons register.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 工具栏：一行 ToolButton
    /// </summary>
    public class ToolButtonList : Menu
    {
        /// <summary>
        /// Stays None until a window sets its tab.
        /// </summary>
        public static readonly DependencyProperty WindowTabProperty = DependencyProperty.Register("WindowTab", typeof(GTAWindowTab), typeof(ToolButtonList), new PropertyMetadata(GTAWindowTab.None));

        /// <summary>
        /// 快捷键所属的窗口标签
        /// </summary>
        public GTAWindowTab WindowTab
        {
            get { return (GTAWindowTab)GetValue(WindowTabProperty); }
            set { SetValue(WindowTabProperty, value); }
        }

        /// <summary>
        /// 工具按键
        /// </summary>
        public ItemCollection Tools
        {
            get { return Items; }
        }

        /// <summary>
        /// 按键的可用与显示改变后重排工具栏（017 ProductsManage 切换定时发布视图后）；keepNew 为假时去掉按键的“新”标记
        /// </summary>
        public void RefreshItems(bool keepNew = false)
        {
            if (!keepNew)
            {
                // Only the direct ToolButton items lose the new mark; their sub-items are left as
                // they are.
                foreach (ToolButton tool in System.Linq.Enumerable.OfType<ToolButton>(Items))
                    tool.IsNew = false;
            }
            // Refresh regenerates the item view, so the toolbar shows the buttons' changed state.
            Items.Refresh();
        }

        /// <summary>
        /// 将带 KeyName 的按键（含子项）加入快捷键集合
        /// </summary>
        public void AddKeyList()
        {
            KeyHookBLL.Current.AddKeyList(WindowTab, Tools);
        }
    }
}
