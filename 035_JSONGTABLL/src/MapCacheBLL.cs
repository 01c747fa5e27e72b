/*
 * String map guarded by a lock on the instance and backed by an append-only, tab-separated file
 * whose lines hold a date, a key and a value. The constructor reads the file, keeping entries
 * younger than expiredDays, with later lines overriding earlier ones. SetValue updates memory and
 * appends a line. The file is never rewritten, so expired lines stay in it and are skipped at each
 * load.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 带过期的Map缓存，主要用于缓存国家和城市的匹配<br />
    /// map每次都会被重新写入。而文件会在初始化加载的时候，清理掉过期的匹配。<br />
    /// map不会存放过期的匹配
    /// </summary>
    public class MapCacheBLL
    {
        private const char SplitChar = '\t';
        private readonly Dictionary<string, string> _map;
        private readonly string _mapFile;
        private readonly int _expiredDays;

        public MapCacheBLL(string mapFile, int expiredDays = 7)
        {
            if (String.IsNullOrEmpty(mapFile))
                throw new ArgumentNullException("mapFile");

            // Zero is allowed, but then no file entry is young enough to load.
            if (expiredDays < 0)
                throw new ArgumentNullException("expiredDays");

            this._mapFile = mapFile;
            this._expiredDays = expiredDays;

            _map = new Dictionary<string, string>();
            ReadMaps();
        }

        private void ReadMaps()
        {
            if (File.Exists(_mapFile))
            {
                DateTime now = DateTime.Now, writeTime;
                foreach (var line in File.ReadAllLines(_mapFile))
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;


                    string[] strs = line.Split(SplitChar);
                    // Lines that do not split into exactly three fields, such as a key or value
                    // containing a tab, or that have an unparsable date, are skipped.
                    if (strs.Length == 3 && DateTime.TryParse(strs[0], out writeTime))
                    {
                        //如果没有过期就添加
                        if ((now - writeTime).TotalDays < this._expiredDays)
                        {
                            // Later lines overwrite earlier ones for the same key, so the newest
                            // write wins.
                            this._map[strs[1]] = strs[2];
                        }
                    }
                }
            }
        }

        public bool TryGetValue(string key, out string value)
        {
            lock (this)
            {
                return this._map.TryGetValue(key, out value);
            }
        }

        public void SetValue(string key, string value)
        {
            lock (this)
            {
                this._map[key] = value;
                // Empty keys or values are kept in memory but not written, so they are gone after
                // the next load.
                if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value))
                    File.AppendAllText(_mapFile, DateTime.Now.ToString("yyyy-MM-dd") + SplitChar + key + SplitChar + value + Environment.NewLine);
            }
        }
    }
}
