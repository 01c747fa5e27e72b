/*
 * Saves whole objects as JSON text files and reads them back, passing the text through
 * ProductDAL's ToJsonText and FromJsonText. A missing file or folder gives null or an empty list
 * instead of an exception, and writing creates the target folder first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 产品的基础资料（产品资料模板、属性模板、手机详情模板）存为 JSON 文件，读写与店铺商品库的整件商品相同（非公开的构造函数与 set 也用上）
    /// </summary>
    public static class BasisInfoStore
    {
        public static T Read<T>(string path) where T : class
        {
            // A missing file gives null rather than an error, and ReadAll and ReadFolder rely on
            // that.
            return File.Exists(path) ? ProductDAL.FromJsonText<T>(File.ReadAllText(path)) : null;
        }

        public static List<T> ReadAll<T>(string path)
        {
            return Read<List<T>>(path) ?? new List<T>();
        }

        public static void Write(string path, object value)
        {
            string dir = Path.GetDirectoryName(path);
            // A bare file name has an empty directory part, so no folder is created and the file
            // is written relative to the current directory.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(path, ProductDAL.ToJsonText(value));
        }

        /// <summary>
        /// 文件夹中每个文件一项
        /// </summary>
        public static List<T> ReadFolder<T>(string folder) where T : class
        {
            if (!Directory.Exists(folder))
                return new List<T>();
            // Only top-level *.json files are read, sorted by path, and files that deserialize to
            // null are dropped.
            return Directory.GetFiles(folder, "*.json").OrderBy(f => f).Select(f => Read<T>(f)).Where(i => i != null).ToList();
        }
    }

    internal partial class ProductDAL
    {
        internal static string ToJsonText(object value)
        {
            return ToJson(value);
        }

        internal static T FromJsonText<T>(string json)
        {
            return FromJson<T>(json);
        }
    }
}
