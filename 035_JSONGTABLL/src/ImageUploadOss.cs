/*
 * Watches a local upload folder and sends each newly created file to object storage, deleting the
 * local copy afterwards; it can also check whether an image already exists remotely and upload
 * video bytes with one retry. The shared instance starts the folder watcher when it is
 * constructed. A Created event calls UploadImageOss only while IsUploadIng is false. That method
 * raises the flag, uploads every file it lists, and relists the folder until it is empty before
 * clearing the flag. Object names come from an MD5 hash of the file contents plus its extension,
 * so GetOssImageUrl can rebuild a name from a local file and test whether it exists.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using Ms.Oss.Sdk;
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Net;

namespace JSON.GTA.BLL
{
    public class ImageUploadOss
    {
        private static ImageUploadOss imageUploadOss = new ImageUploadOss();
        /// <summary>
        /// Bucket, endpoint and key pair that GetOssImgeExist uses to build its client.
        /// </summary>
        private const string _ossNameImg = "gta-imagebank";
        private const string _ossUrlImg = "http://oss-cn-zhangjiakou.aliyuncs.com";
        private const string _ossAccessKeyId = "YOUR_OSS_ACCESS_KEY_ID";
        private const string _ossAccessKeySecret = "YOUR_OSS_ACCESS_KEY_SECRET";

        #region 属性

        public bool IsUploadIng { get; set; }

        #endregion

        private ImageUploadOss()
        {
            // The watcher starts when the shared instance is created, so the upload folder must
            // exist by then.
            WatcherStrat(AppUtility.UploadOssLoadPath, "");
        }

        public static ImageUploadOss Current()
        {
            return imageUploadOss;
        }

        private void WatcherStrat(string path, string filter)
        {
            FileSystemWatcher watcher = new FileSystemWatcher()
            {
                Path = path,
                Filter = filter
            };
            watcher.Created += new FileSystemEventHandler(OnProcess);
            watcher.EnableRaisingEvents = true;
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.DirectoryName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.CreationTime | NotifyFilters.Security;
            watcher.IncludeSubdirectories = true;
        }

        private void OnProcess(object source, FileSystemEventArgs e)
        {
            // Events that arrive during a run are dropped. Their files are not lost, because the
            // running pass relists the folder until nothing is left.
            if (e.ChangeType == WatcherChangeTypes.Created && IsUploadIng == false)
            {
                UploadImageOss();
            }
        }

        public void UploadImageOss()
        {
            IsUploadIng = true;
            // The one-second pause before listing gives files still being written when the event
            // fired time to finish.
            System.Threading.Thread.Sleep(1000);
            var list = Directory.GetFiles(AppUtility.UploadOssLoadPath);
            if (list != null && list.Any())
            {
                using (Multitask<string, bool> multi = new Multitask<string, bool>(10, list, delegate (string image)
                {
                    try
                    {
                        // Naming by content hash means identical files get the same object name,
                        // whatever their local file names.
                        var key = ImageUtility.GetMD5HashFromFile(image);
                        #region 阿里云OSS上传
                        var ossPutObject = new OssPutObjectRequest();
                        ossPutObject.FileName = key + Path.GetExtension(image);
                        ossPutObject.UserId = AppContext.OnlineAccount.GetMemberId().ToString();
                        ossPutObject.bys = File.ReadAllBytes(image);
                        OssTool.OssPutObject(ossPutObject);
                        #endregion
                    }
                    catch
                    {

                    }
                    // The delete runs after the try/catch, so the local file is removed even when
                    // hashing or uploading threw.
                    File.Delete(image);
                    return true;
                }))
                {
                    multi.WaitAll();
                }
            }
            // Each extra pass waits a second and recurses. Files that arrived during the pass are
            // uploaded before IsUploadIng is cleared.
            if (Directory.GetFiles(AppUtility.UploadOssLoadPath).Length != 0)
            {
                System.Threading.Thread.Sleep(1000);
                UploadImageOss();
            }
            IsUploadIng = false;
        }

        public string GetOssImageUrl(string imageUrl)
        {
            var memberId = AppContext.OnlineAccount.GetMemberId().ToString();
            // Builds the same hash-plus-extension name that UploadImageOss used, then checks it
            // under the current member's folder.
            var key = ImageUtility.GetMD5HashFromFile(imageUrl) + Path.GetExtension(imageUrl);
            if (GetOssImgeExist(memberId, key))
            {
                return memberId + "/" + key;
            }
            else
            {
                return null;
            }
        }

        private bool GetOssImgeExist(string userId, string fileName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(userId))
                {
                    // A blank user id is checked under the "OtherUser" prefix. Any exception, such
                    // as a network error, is reported as "not found".
                    userId = "OtherUser";
                }
                return new OssClient(_ossUrlImg, _ossAccessKeyId, _ossAccessKeySecret).DoesObjectExist(_ossNameImg, userId + "/" + fileName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region 视频上传

        private static string VideoFile = "ae-video";
        private static string OcsAccessKeyId = "YOUR_VIDEO_ACCESS_KEY_ID";
        private static string OcsAccessKeySecret = "YOUR_VIDEO_ACCESS_KEY_SECRET";

        public static bool UploadFileByVideo(byte[] file, string key)
        {
            // errTime counts failures. The first failure retries, and the second logs the error
            // and throws, so at most two attempts are made.
            var errTime = 0;
            while (true)
            {
                try
                {
                    ClientConfiguration config = new ClientConfiguration();
                    config.ConnectionTimeout = 600000;
                    OssClient client = new OssClient(new Uri(_ossUrlImg), OcsAccessKeyId, OcsAccessKeySecret, config);
                    MemoryStream stream = new MemoryStream(file);
                    // Returns true only when the put answers with HTTP 200.
                    return client.PutObject(VideoFile, key, stream).HttpStatusCode == System.Net.HttpStatusCode.OK;
                }
                catch (Exception exp)
                {
                    errTime++;
                    if (errTime < 2) continue;
                    var err = string.Format("上传至OSS失败：{0},{1},{2}", key, VideoFile, exp);
                    ApiHelper.Logger.Debug(err);
                    throw new Exception(err);
                }
            }
        }
        #endregion
    }
}
