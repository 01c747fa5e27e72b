/*
 * Uploads one image to a fixed OSS bucket: OssTool wraps the request's bys in a memory stream and
 * stores it under the key UserId + "/" + FileName. It reports success only when the service
 * answers HTTP 200.
 */
using System.IO;
using Aliyun.OSS;

namespace Ms.Oss.Sdk
{
    /// <summary>
    /// 上传到图片银行的一张图片
    /// </summary>
    public class OssPutObjectRequest
    {
        /// <summary>对象名（内容的 MD5 加扩展名）</summary>
        public string FileName { get; set; }

        /// <summary>会员 Id，作为对象的目录</summary>
        public string UserId { get; set; }

        /// <summary>图片内容</summary>
        public byte[] bys { get; set; }
    }

    /// <summary>
    /// 图片银行（OSS 存储桶 gta-imagebank）的上传
    /// </summary>
    public static class OssTool
    {
        private const string Endpoint = "http://oss-cn-zhangjiakou.aliyuncs.com";
        private const string BucketName = "gta-imagebank";

        /// <summary>
        /// 以 "会员Id/文件名" 存入图片；返回是否成功
        /// </summary>
        public static bool OssPutObject(OssPutObjectRequest request)
        {
            // A null bys makes the MemoryStream constructor throw ArgumentNullException before any
            // request is sent; the stream is disposed once PutObject returns.
            using (var stream = new MemoryStream(request.bys))
            {
                // For example, UserId 42 and FileName a.jpg store the object as 42/a.jpg. Any
                // status other than 200 gives false, and exceptions the client throws are not
                // caught here.
                return new OssClient(Endpoint, null, null).PutObject(BucketName, request.UserId + "/" + request.FileName, stream).HttpStatusCode == System.Net.HttpStatusCode.OK;
            }
        }
    }
}
