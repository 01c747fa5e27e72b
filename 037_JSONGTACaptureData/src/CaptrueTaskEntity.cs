namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// 采集任务实体类
    /// </summary>
    public class CaptureTaskEntity
    {
        /// <summary>
        /// These setters only skip equal assignments; no change notice is raised.
        /// </summary>
        private string _captureTime;
        /// <summary>
        /// 任务ID
        /// </summary>
        public int TaskID { get; set; }
        /// <summary>
        /// 采集时间
        /// </summary>
        public string CaptureTime { get { return _captureTime; } set { if (this._captureTime != value) { this._captureTime = value; } } }


        /// <summary>
        /// Setter keeps the value unchanged when assigned an equal string.
        /// </summary>
        private string _taskName;
        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get { return _taskName; } set { if (this._taskName != value) { this._taskName = value; } } }

        /// <summary>
        /// Setter keeps the value unchanged when assigned an equal string.
        /// </summary>
        private string _captureUrl;
        /// <summary>
        /// 采集URL
        /// </summary>
        public string CaptureUrl { get { return _captureUrl; } set { if (this._captureUrl != value) { this._captureUrl = value; } } }
    }
    /// <summary>
    /// 根据类别ID查询属性名称和属性ID
    /// </summary>
    public class CompletePropertyByCateId
    {
        /// <summary>
        /// 中文名称
        /// </summary>
        public string NameCn { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 类别ID
        /// </summary>
        public long CateId { get; set; }
        /// <summary>
        /// 基本属性集合
        /// </summary>
        public CompleteBasePropertyByCateId[] CompleteBasePropertyByCateIds { get; set; }

    }
    /// <summary>
    /// 基本属性实体类
    /// </summary>
    public class CompleteBasePropertyByCateId
    {
        /// <summary>
        /// 类型
        /// </summary>
        public string NameCn { get; set; }
        /// <summary>
        /// 属性
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 属性值ID
        /// </summary>
        public long ValueId { get; set; }
    }
}
