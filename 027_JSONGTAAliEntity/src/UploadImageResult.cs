/*
 * A plain data holder with no behaviour; callers fill it after an upload, and both size figures
 * are kept as doubles.
 */
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 上传图片到图片银行的结果：状态、图片银行中的地址与图片银行的容量（字节）
    /// </summary>
    public class UploadImageResult
    {
        public UploadImageStatus Status { get; set; }

        public string PhotobankUrl { get; set; }

        public double PhotobankTotalSize { get; set; }

        public double PhotobankUsedSize { get; set; }
    }
}
