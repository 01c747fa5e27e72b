namespace JSON.GTA.Tasks
{
    /// <summary>
    /// 后台任务的状态（Complete、Faulted、Cancel、Paused 为同一状态的另一名称）
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// 排队等待执行
        /// </summary>
        Waiting,
        /// <summary>
        /// 正在执行
        /// </summary>
        Running,
        /// <summary>
        /// 已暂停
        /// </summary>
        Pending,
        /// <summary>
        /// 已完成
        /// </summary>
        Finished,
        /// <summary>
        /// 出错
        /// </summary>
        Error,
        /// <summary>
        /// 已取消
        /// </summary>
        Canceled,
        /// <summary>
        /// 已停止
        /// </summary>
        Stopped,
        Complete = Finished,
        Faulted = Error,
        Cancel = Canceled,
        Paused = Pending
    }
}
