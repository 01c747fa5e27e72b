/*
 * The outcome of one image download: its bytes, plus HasError and Error for a failure.
 */
using System;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 一张图片的下载结果。
    /// </summary>
    public class ImageResult
    {
        public byte[] Bytes { get; set; }

        public bool HasError { get; set; }

        public Exception Error { get; set; }
    }
}
