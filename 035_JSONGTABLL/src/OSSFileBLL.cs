/*
 * Uploads a byte array to an Aliyun OSS bucket under a given object key and returns whether the
 * put answered HTTP 200 OK. Each attempt builds a new client from the static endpoint and
 * credential fields, with a 30-second connection timeout. If an attempt throws an exception, the
 * upload is tried once more; a second exception is logged and rethrown wrapped.
 */
using System;
using System.Diagnostics;
using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Aliyun.OSS.Common;
using System.Net;
using Aliyun.OSS;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 阿里OSS上传工具
    /// </summary>
    public static class OSSFileBLL
    {
        public static ILog Logger = LogProvider.GetCurrentClassLogger();

        internal static string OcsUrl = "http://oss-cn-zhangjiakou.aliyuncs.com";
        private static string OcsAccessKeyId = "YOUR_ACCESS_KEY_ID";
        private static string OcsAccessKeySecret = "YOUR_ACCESS_KEY_SECRET";
        public static string OssImageUrl = "http://product.example/api/Image/OssImage?taskType={0}&imgeIdentity={1}";

        /// <summary>
        /// 阿里OSS上传文件
        /// </summary>
        /// <param name="file"></param>
        /// <param name="key"></param>
        /// <param name="bucketName"></param>
        /// <returns></returns>
        public static bool UploadFileByOSS(byte[] file, string key, OssBucketName bucketName)
        {
            // Counts failed attempts. With the check below, the first exception leads to one retry
            // and the second ends the loop by throwing.
            int retryNumber = 0;
            while (true)
            {
                try
                {
                    var conf = new ClientConfiguration();
                    conf.ConnectionTimeout = 30000;
                    var client = new OssClient(new Uri(OcsUrl), OcsAccessKeyId, OcsAccessKeySecret, conf);

                    // 将上传文件从byte[]转Stream
                    var stream = new System.IO.MemoryStream(file);

                    var result = client.PutObject(bucketName.GetDisplayName(), key, stream) as PutObjectResult;
                    // A response other than OK returns false at once and is not retried; only
                    // exceptions lead to another attempt.
                    if (result.HttpStatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    retryNumber++;
                    //retryNumber < 2表示还可以继续重试
                    if (retryNumber < 2)
                    {
                        continue;
                    }
                    // The message holds the key, the bucket's display name and the full exception
                    // text. The same text goes to the debug log and into the thrown exception.
                    string errStr = $"上传至OSS失败：{key},{bucketName.GetDisplayName()},{ex.ToString()}";
                    Logger.Debug(errStr);
                    throw new Exception(errStr);
                }
            }
        }
    }
}
