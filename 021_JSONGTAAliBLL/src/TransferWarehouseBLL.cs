/*
 * Maps a transfer-warehouse code to a short spoken name. The map is read once, lazily, from a JSON
 * file in the settings folder, and kept for the life of the process. The single shared instance is
 * reached through Current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JSON.GTA.Utilities;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 菜鸟转运仓的播报名：交接单扫描时语音播报包裹所属转运仓，转运仓编码可在设置文件
    /// TransferWarehouse.json（{"转运仓编码": "播报名"}）中配一个简短的名字；没有配的用转运仓全名。
    /// </summary>
    public class TransferWarehouseBLL
    {
        private static readonly TransferWarehouseBLL _current = new TransferWarehouseBLL();
        private Dictionary<string, string> _names;

        private TransferWarehouseBLL()
        {
        }

        public static TransferWarehouseBLL Current
        {
            get { return _current; }
        }

        /// <summary>
        /// 转运仓编码的播报名；没有配置时为 null
        /// </summary>
        public string Convert(string warehouseId)
        {
            if (string.IsNullOrWhiteSpace(warehouseId))
                return null;
            string name;
            // Returns null both for unknown codes and for codes mapped to a blank name, so callers
            // fall back to the full warehouse name in either case.
            return Names.TryGetValue(warehouseId, out name) && !string.IsNullOrWhiteSpace(name) ? name : null;
        }

        private Dictionary<string, string> Names
        {
            get
            {
                if (_names == null)
                {
                    // Keys compare without regard to case, so "ABC" and "abc" find the same entry.
                    // When the JSON repeats a key in another case, the later entry wins.
                    var names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string file = Path.Combine(AppUtility.SettingsPath, "TransferWarehouse.json");
                    if (File.Exists(file))
                    {
                        var saved = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file));
                        if (saved != null)
                            foreach (var item in saved)
                                names[item.Key] = item.Value;
                    }
                    // A missing file, or JSON that reads as null, still leaves an empty map cached
                    // here. The file is not read again until the process restarts.
                    _names = names;
                }
                return _names;
            }
        }
    }
}
