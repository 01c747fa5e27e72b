/*
 * Loads the tracking-status JSON files with a seven-day local file cache and keeps each parsed
 * result in a shared, case-insensitive static map. DatasConvert refreshes a file and stores it.
 * GetDatas only reads what an earlier DatasConvert call stored, so it returns null until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Entity.LogisticsTracking
{
    /// <summary>
    /// 物流轨迹状态的数据文件（LogisticsTrackStatus.json、LogisticsTrackStatusRule.json）：从公开数据服务器
    /// 取到本机数据目录，7 天内用本机的一份（同 OnlineHsCodeBLL 的 HSCodes.json）
    /// </summary>
    public class LogisticsTrackingBll
    {
        /// <summary>
        /// The map is shared across instances and guarded by locking on itself, because the static
        /// GetDatas and DatasConvert can touch it from different threads.
        /// </summary>
        private static readonly Dictionary<string, JToken> _datas = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 已读取的数据文件（文件名 → 内容）
        /// </summary>
        public static JToken GetDatas(string fileName)
        {
            lock (_datas)
            {
                JToken data;
                return _datas.TryGetValue(fileName, out data) ? data : null;
            }
        }

        /// <summary>
        /// 读取一个数据文件（本机的超过 7 天或读不了时重新下载）
        /// </summary>
        public JToken DatasConvert(string fileName)
        {
            string dataFilePath = Path.Combine(AppUtility.DataPath, fileName);
            string fileData = null;
            var file = new FileInfo(dataFilePath);
            // For example, a file written 6.5 days ago is read, while a file written 7 days ago,
            // or a missing file, is downloaded again.
            if (file.Exists && (DateTime.Now - file.LastWriteTime).TotalDays < 7)
            {
                try
                {
                    fileData = File.ReadAllText(dataFilePath);
                }
                catch (IOException)
                {
                    // Other read errors, such as access being denied, are not caught and propagate
                    // to the caller.
                    fileData = null;
                }
            }
            if (fileData == null)
            {
                using (var wc = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                {
                    fileData = wc.DownloadString(JSON.GTA.Utilities.WebUtility.GetOpenUri() + "data/" + fileName);
                }
                // Writing the file resets its write time, so the local copy is used for the next
                // seven days. Download and write errors propagate to the caller.
                File.WriteAllText(dataFilePath, fileData);
            }
            // The cache entry is replaced only after parsing succeeds. Each call reads or
            // downloads again instead of returning a cached token.
            JToken data = JToken.Parse(fileData);
            lock (_datas)
            {
                _datas[fileName] = data;
            }
            return data;
        }
    }
}
