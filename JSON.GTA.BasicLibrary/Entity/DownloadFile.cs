/*
 * Keeps a local copy of a server data file matching the MD5 the server gives. Init checks the
 * local file's hash. When the file is missing or the hash differs, it downloads to a side file and
 * copies that into place, repeating until the hash matches or the attempts run out.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 服务器上的一个数据文件及它在本地的位置；Init 保证本地文件存在且 MD5 与服务器给的一致。
    /// </summary>
    public class DownloadFile
    {
        public DownloadFile(string uri, string localFile, string md5)
        {
            Uri = uri;
            LocalFile = localFile;
            MD5 = md5;
        }

        public string Uri { get; private set; }

        public string LocalFile { get; private set; }

        public string MD5 { get; private set; }

        /// <summary>
        /// 本地文件缺失或 MD5 不符时下载，最多试 tryCount 次；仍不符时抛出最后的错误
        /// </summary>
        public void Init(int tryCount)
        {
            Exception error = null;
            // IsCurrent is checked before each attempt, so a file that already matches causes no
            // download; a tryCount of 0 or less still allows one attempt.
            for (int i = 0; i < Math.Max(tryCount, 1) && !IsCurrent(); i++)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LocalFile)));
                    // Downloading to a side file means a failed transfer leaves the existing local
                    // file untouched.
                    string temp = LocalFile + ".download";
                    using (var client = new WebClient())
                        client.DownloadFile(Uri, temp);
                    File.Copy(temp, LocalFile, true);
                    File.Delete(temp);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }
            // The last exception caught is thrown if there was one; otherwise an
            // InvalidDataException is thrown.
            if (!IsCurrent())
                throw error ?? new InvalidDataException(string.Format("文件 {0} 的校验值不符", Uri));
        }

        private bool IsCurrent()
        {
            if (!File.Exists(LocalFile))
                return false;
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var stream = File.OpenRead(LocalFile))
                return string.Equals(BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty), MD5, StringComparison.OrdinalIgnoreCase);
        }
    }
}
