/*
 * Event data for the update checker: what a handler receives when updates are found, and the
 * download list raised afterwards, with one UpdateDownloadFile per feed item.
 */
using System;

namespace JSON.GTA.Update.Core
{
    /// <summary>
    /// 发现更新：处理者设置 NextAction 决定如何继续
    /// </summary>
    public class UpdateDetectedEventArgs : EventArgs
    {
        public UpdateDetectedEventArgs(NetSparkleAppCastItem latestVersion, NetSparkleConfiguration applicationConfig)
        {
            LatestVersion = latestVersion;
            ApplicationConfig = applicationConfig;
            // Defaults to showing the standard interface; Sparkle only acts differently when a
            // handler sets prohibitUpdate.
            NextAction = nNextUpdateAction.showStandardUserInterface;
        }

        public nNextUpdateAction NextAction { get; set; }

        public NetSparkleConfiguration ApplicationConfig { get; private set; }

        public NetSparkleAppCastItem LatestVersion { get; private set; }
    }

    /// <summary>
    /// 要下载的更新文件
    /// </summary>
    public class UpdateDownloadFile
    {
        public UpdateDownloadFile(NetSparkleAppCastItem item)
        {
            OwnCastItem = item;
            RemotePath = item.DownloadLink;
            // The link must be absolute, since new Uri throws otherwise; a link ending in
            // /files/pkg.zip?v=1 gives pkg.zip because LocalPath leaves out the query. An empty
            // link gives a null name.
            FileName = string.IsNullOrEmpty(item.DownloadLink) ? null : System.IO.Path.GetFileName(new Uri(item.DownloadLink).LocalPath);
        }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string RemotePath { get; private set; }

        /// <summary>
        /// 保存的文件名
        /// </summary>
        public string FileName { get; private set; }

        public NetSparkleAppCastItem OwnCastItem { get; private set; }
    }

    /// <summary>
    /// 需要下载安装更新
    /// </summary>
    public class RequireUpdateEventArgs : EventArgs
    {
        public RequireUpdateEventArgs(System.Collections.Generic.IList<UpdateDownloadFile> downLoadFiles)
        {
            DownLoadFiles = downLoadFiles;
        }

        public System.Collections.Generic.IList<UpdateDownloadFile> DownLoadFiles { get; private set; }
    }
}
