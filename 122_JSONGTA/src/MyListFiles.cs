/*
 * Maps each path to its file name without directory or extension; a null array gives an empty
 * array.
 */
using System;
using System.IO;
using System.Linq;

namespace JSON.GTA
{
    public static class MyListFiles
    {
        /// <summary>
        /// 文件路径对应的文件名（不含扩展名）
        /// </summary>
        public static String[] GetFileNamesByFilePahts(String[] paths)
        {
            return (paths ?? new String[0]).Select(Path.GetFileNameWithoutExtension).ToArray();
        }
    }
}
