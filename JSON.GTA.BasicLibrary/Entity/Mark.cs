using JSON.GTA.API.Contract;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 本地标记（User.db 的 MARK 表）；OnlineSeqId 为它在服务器上的编号。
    /// </summary>
    public class Mark
    {
        /// <summary>
        /// 本地编号，0 表示尚未保存
        /// </summary>
        public int Id { get; set; }

        public int OnlineSeqId { get; set; }

        public string Title { get; set; }

        public string ShortTitle { get; set; }

        /// <summary>
        /// 系统标记
        /// </summary>
        public bool IsSystem { get; set; }

        /// <summary>
        /// 异常标记
        /// </summary>
        public bool IsException { get; set; }

        /// <summary>
        /// 前景色
        /// </summary>
        public string Foreground { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public string Background { get; set; }

        public int Sort { get; set; }

        public MarkType Type { get; set; }
    }
}
