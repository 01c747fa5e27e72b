namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// 表示安装过程中的一个步骤
    /// </summary>
    public interface IStep
    {
        /// <summary>
        /// 获取或设置此对象所属的对象
        /// </summary>
        object Own { get; set; }
        /// <summary>
        /// 面板顺序
        /// </summary>
        int StepIndex { get; }
        /// <summary>
        /// 获取或设置步骤标签
        /// </summary>
        string StepTitle { get; set; }
        /// <summary>
        /// 获取或设置步骤显示的信息
        /// </summary>
        string Message { get; set; }
        /// <summary>
        /// 获取或设置程序路径
        /// </summary>
        string AppPath { get; set; }
        /// <summary>
        /// 执行步骤之前
        /// </summary>
        void OnBeforeExcute(BeforeExcuteEventArgs eventArgs);
        /// <summary>
        /// 开始执行步骤
        /// </summary>
        bool Excute();
        /// <summary>
        /// 执行完成后
        /// </summary>
        void OnAfterExcute(AfterExcuteEventArgs eventArgs);
    }
}
