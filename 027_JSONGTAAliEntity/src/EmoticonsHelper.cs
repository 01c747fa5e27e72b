/*
 * Loads a table of emoticon pairs once, from Emoticons.txt in the TaoBao platform data folder, and
 * uses it to turn text back into emoticon codes. The static constructor fills _datas before the
 * first call to Replace. Replace swaps every value for its key and then HTML-decodes the result.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 表情处理
    /// </summary>
    internal static class EmoticonsHelper
    {
        private static readonly Dictionary<string, string> _datas;

        static EmoticonsHelper()
        {
            _datas = new Dictionary<string, string>();
            //加载表情
            string emoticonsFile = Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformDataPath(ShopType.TaoBao), "Emoticons.txt");
            if (File.Exists(emoticonsFile))
            {
                foreach (string line in File.ReadAllLines(emoticonsFile))
                {
                    if (line != null)
                    {
                        string trim = line.Trim();
                        int index = trim.IndexOf(',');
                        // index > 0 skips lines with no comma and lines that start with one. A
                        // later line with the same key overwrites the earlier one.
                        if (index > 0 && index < trim.Length)
                        {
                            string key = trim.Substring(0, index).Trim();
                            string value = trim.Substring(index + 1).Trim();
                            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                            {
                                _datas[key] = value;
                            }
                        }
                    }
                }
            }
        }

        public static string Replace(string source)
        {
            // Null or empty input comes back as is, without HTML decoding.
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }
            foreach (var item in _datas)
            {
                source = source.Replace(item.Value, item.Key);
            }
            return WebUtility.HtmlDecode(source);
        }
    }

}
