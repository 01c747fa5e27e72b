/*
 * Uploads image bytes to OSS under a content-based name and builds the public address from the OSS
 * endpoint and the bucket's display name; both public methods end in Upload, which throws when
 * OSSFileBLL reports failure.
 */
using System;
using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 把本地图片传到阿里 OSS（OSSFileBLL），返回图片的网络地址；对象名为图片内容的 MD5 加扩展名
    /// </summary>
    public static class OfflineApiHelper
    {
        /// <summary>
        /// 上传 JPEG 图片数据到图片空间
        /// </summary>
        public static string UploadImageByOss(byte[] jpeg)
        {
            return Upload(jpeg, ".jpg", OssBucketName.Image);
        }

        /// <summary>
        /// 上传本地图片（路径或 file:// 地址）到指定空间
        /// </summary>
        public static string UploadImageByOss(string localFile, OssBucketName bucket)
        {
            string path = File.Exists(localFile) ? localFile : new Uri(localFile).LocalPath;
            return Upload(File.ReadAllBytes(path), Path.GetExtension(path), bucket);
        }

        private static string Upload(byte[] datas, string extension, OssBucketName bucket)
        {
            // Identical image bytes always give the same object name, so uploading the same
            // picture twice targets the same key.
            string key = ImageUtility.GetMD5HashFromFile(datas) + extension;
            if (!OSSFileBLL.UploadFileByOSS(datas, key, bucket))
                throw new InvalidOperationException("图片上传失败：" + key);
            var endpoint = new Uri(OSSFileBLL.OcsUrl);
            return string.Format("{0}://{1}.{2}/{3}", endpoint.Scheme, bucket.GetDisplayName(), endpoint.Authority, key);
        }
    }
}
