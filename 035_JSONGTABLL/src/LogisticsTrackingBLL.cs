/*
 * Returns logistics tracking results for a tracking number and keeps each result as a JSON file on
 * disk, so repeat queries can skip the online tracker. GetTracking either forces an online query
 * or reads the cached file first, falling back to the tracker when the file is missing, unreadable
 * or stale. Every online result is written back through Save. GetLocal and Save both locate the
 * file through GetFileName.
 */
using JSON.Trackers;
using JSON.Trackers.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;


namespace JSON.GTA.BLL
{
    public class LogisticsTrackingBLL
    {
        private Tracker _tracker;
        /// <summary>
        /// 是否支持国内物流轨迹查询
        /// </summary>
        public bool IsSupportOther { get; private set; }

        private LogisticsTrackingBLL()
        {
            _tracker = new Tracker();
            // Domestic tracking support is turned on only by the presence of this marker file in
            // the settings folder, and is checked once at construction.
            IsSupportOther = File.Exists(Path.Combine(AppUtility.SettingsPath, "SupportOtherLogisticsTrack.txt"));
        }

        public static readonly LogisticsTrackingBLL Instance = new LogisticsTrackingBLL();

        #region 缓存处理
        /// <summary>
        /// Splits the number into 3-character directory names under ExecPath/_track and joins the
        /// remainder plus ".dat" onto the last piece; e.g. "ABCDEFGH" gives max 2, pieces "ABC" and
        /// "DEF", remainder "GH", so the path is ExecPath/_track/ABC/DEFGH.dat.
        /// </summary>
        private string GetFileName(string trackingNumber, LogisticsType type)
        {
            List<string> files = new List<string>();
            files.Add(AppUtility.ExecPath);
            files.Add("_track");
            const int fileDir = 3;
            int max = trackingNumber.Length / fileDir;
            int i;
            for (i = 0; i < max; i++)
            {
                files.Add(trackingNumber.Substring(i * fileDir, fileDir));
            }
            if (i * 3 < trackingNumber.Length)
                files[files.Count - 1] = files[files.Count - 1] + trackingNumber.Substring(i * fileDir) + ".dat";

            return Path.Combine(files.ToArray());
        }

        private LogisticsResult GetLocal(string trackingNumber, LogisticsType type)
        {
            // Any read or parse error yields null, which GetTracking treats as a cache miss.
            try
            {
                var dataFile = GetFileName(trackingNumber, type);
                if (File.Exists(dataFile))
                {
                    return JsonConvert.DeserializeObject<LogisticsResult>(File.ReadAllText(dataFile));
                }
            }
            catch { }
            return null;
        }
        #endregion

        public LogisticsResult GetTracking(string trackingNumber, LogisticsType type, bool isRefresh = false)
        {
            if (string.IsNullOrWhiteSpace(trackingNumber))
            {
                throw new ArgumentNullException("trackingNumber");
            }
            LogisticsResult result;

            if (isRefresh)
            {
                result = GetOnline(trackingNumber, type);
            }
            else
            {
                result = GetLocal(trackingNumber, type);
                // Refetches when there is no cached copy or it is over a day old; a cached
                // Exception status is retried after only five minutes.
                if (result == null || (DateTime.Now - result.QueryTime).TotalDays > 1 ||
                    (result.Status == LogisticsStatus.Exception && (DateTime.Now - result.QueryTime).TotalMinutes > 5))
                {
                    result = GetOnline(trackingNumber, type);
                }
            }
            return result;
        }

        private LogisticsResult GetOnline(string trackingNumber, LogisticsType type)
        {
            var result = _tracker.Track(trackingNumber, type);
            Save(result);
            return result;
        }

        private void Save(LogisticsResult result)
        {
            // Write errors are swallowed, so the caller still gets its result. The directory is
            // created first because a new number's subfolders may not exist yet.
            try
            {
                var dataFile = GetFileName(result.Number, result.Type);
                var dir = Path.GetDirectoryName(dataFile);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                File.WriteAllText(dataFile, JsonConvert.SerializeObject(result));
            }
            catch { }
            
        }
    }
}
