using AliOrderEntity = JSON.GTA.Ali.Entity.AliOrder;
using Entity = JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 描述图片处理类型
    /// </summary>
    public enum DescriptionImageHandType
    {
        /// <summary>
        /// 不下载&不保存
        /// </summary>
        DontDownload,
        /// <summary>
        /// 下载&保存本地
        /// </summary>
        DownloadAndSave,
        /// <summary>
        /// 不下载但保存本地
        /// </summary>
        DontDownloadButSave
    }
}
