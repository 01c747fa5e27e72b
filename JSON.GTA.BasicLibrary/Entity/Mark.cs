using System;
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

        /// <summary>
        /// 打上这个标记的时间（打印类标记保存时带上，yyMMddHHmm）
        /// </summary>
        public DateTime? MarkDateTime { get; set; }

        /// <summary>
        /// 打印类系统标记：102 已打印地址标签、103 已打印拣货单（User.db 建库时写入）
        /// </summary>
        public bool IsPrintMark()
        {
            return IsSystem && (Id == 102 || Id == 103);
        }

        /// <summary>
        /// 复制一份；withTime 为假时不带标记时间
        /// </summary>
        public Mark Clone(bool withTime)
        {
            var mark = (Mark)MemberwiseClone();
            if (!withTime)
                mark.MarkDateTime = null;
            return mark;
        }
    }
}
