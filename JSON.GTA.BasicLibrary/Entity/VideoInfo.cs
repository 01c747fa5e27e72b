/*
 * Holds one shop video record as plain data: its shop, upload identifier, video and thumbnail
 * links, and size.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 店铺上传的视频（Video 库）。
    /// </summary>
    public class VideoInfo
    {
        public int VideoID { get; set; }

        public int ShopId { get; set; }

        public string VideoUploadId { get; set; }

        public string VideoUrl { get; set; }

        public string ThumbnailUrl { get; set; }

        public double VideoSize { get; set; }
    }
}
