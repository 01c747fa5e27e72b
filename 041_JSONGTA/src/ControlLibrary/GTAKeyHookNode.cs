namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 快捷键节点：一个可用快捷键触发的功能
    /// </summary>
    public class GTAKeyHookNode
    {
        /// <summary>
        /// 所属窗口标签
        /// </summary>
        public GTAWindowTab GTATab { get; set; }

        /// <summary>
        /// 触发的对象：按键、菜单项，或交给 KeyHookSpecialEvent 处理的数据（分类、筛选、标记……）
        /// </summary>
        public object Sender { get; set; }

        /// <summary>
        /// 功能说明
        /// </summary>
        public string Describe { get; set; }

        /// <summary>
        /// 功能名，快捷键按它保存
        /// </summary>
        public string FunctionName { get; set; }

        /// <summary>
        /// 快捷键，如 "Ctrl+F1"
        /// </summary>
        public string Key { get; set; }
    }
}
