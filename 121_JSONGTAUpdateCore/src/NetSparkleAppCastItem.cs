/*
 * One entry of the update feed, standing for a main version, a revision or a data package; Data
 * and Revisions nest further entries of the same type, which GetUpdates adds after their parent.
 */
using System.Collections.Generic;

namespace JSON.GTA.Update.Core
{
    /// <summary>
    /// 更新源（appcast）中的一项：主版本、修订版或数据包
    /// </summary>
    public class NetSparkleAppCastItem
    {
        public string AppName { get; set; }

        public string AppTitle { get; set; }

        public string AppVersionInstalled { get; set; }

        /// <summary>
        /// 版本；数据包为“所属版本|编号”
        /// </summary>
        public string Version { get; set; }

        public string ReleaseNotesLink { get; set; }

        /// <summary>
        /// UpdateDownloadFile copies this link and derives the saved file name from its path.
        /// </summary>
        public string DownloadLink { get; set; }

        public string DSASignature { get; set; }

        public string MD5 { get; set; }

        /// <summary>
        /// 是否必须更新
        /// </summary>
        public bool IsMust { get; set; }

        /// <summary>
        /// 下载后如何处理
        /// </summary>
        public UpdateOperation UpdateOperation;

        /// <summary>
        /// GetUpdates overwrites this with MainVersion when it picks the item as a newer main
        /// version.
        /// </summary>
        public UpdateType UpdateType { get; set; }

        /// <summary>
        /// 要安装的数据包
        /// </summary>
        public IList<NetSparkleAppCastItem> Data { get; set; }

        /// <summary>
        /// 要安装的修订版
        /// </summary>
        public IList<NetSparkleAppCastItem> Revisions { get; set; }
    }
}
