/*
 * File helpers built on System.IO and System.IO.Compression: a file type read from the first two
 * bytes, an MD5 hex digest, a size in whole kilobytes, writing bytes with folder creation, and zip
 * packing and extraction. Every extraction method goes through Extract, which creates the target
 * folder and overwrites an existing file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 文件：类型（由文件头识别）、MD5、大小，以及数据包（zip）的打包与解包
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// 由文件头的前两个字节识别文件类型（两个字节的十进制值相连，如 JPG 为 255216），不认识时为 None
        /// </summary>
        public static FileType GetFileType(byte[] datas)
        {
            if (datas == null || datas.Length < 2)
                return FileType.None;
            int code;
            // The two bytes are joined as unpadded decimal text, so bytes 1 and 23 give 123; only
            // values defined in FileType are returned.
            if (int.TryParse(datas[0].ToString() + datas[1].ToString(), out code) && Enum.IsDefined(typeof(FileType), code))
                return (FileType)code;
            return FileType.None;
        }

        public static FileType GetFileType(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                var head = new byte[2];
                // Read may return fewer than two bytes, so only the bytes actually read are passed
                // on, and a file shorter than two bytes gives None.
                return GetFileType(head.Take(stream.Read(head, 0, 2)).ToArray());
            }
        }

        /// <summary>
        /// 文件内容的 MD5（32 位小写十六进制）
        /// </summary>
        public static string GetMD5Hash(string fileName)
        {
            // The whole file is loaded into memory for hashing.
            return GetMD5Hash(File.ReadAllBytes(fileName));
        }

        public static string GetMD5Hash(byte[] datas)
        {
            using (MD5 md5 = MD5.Create())
            {
                var builder = new StringBuilder();
                foreach (byte b in md5.ComputeHash(datas))
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }

        /// <summary>
        /// 文件大小（KB，舍去小数）
        /// </summary>
        public static int GetFileKB(string fileName)
        {
            // Integer division truncates: 2047 bytes give 1, and anything under 1024 bytes gives
            // 0.
            return (int)(new FileInfo(fileName).Length / 1024);
        }

        public static void BytesToFile(byte[] datas, string fileName)
        {
            // GetFullPath comes first so a bare file name resolves to the current folder instead
            // of an empty folder name.
            string directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllBytes(fileName, datas);
        }

        /// <summary>
        /// 把目录下的全部文件（含子目录）打包为 zip 文件，已有的同名文件被覆盖
        /// </summary>
        public static void PackFiles(string zipFile, string directory)
        {
            // CreateFromDirectory throws when the destination exists, hence the delete; false
            // stores entry paths relative to directory.
            if (File.Exists(zipFile))
                File.Delete(zipFile);
            ZipFile.CreateFromDirectory(directory, zipFile, CompressionLevel.Optimal, false);
        }

        /// <summary>
        /// 把 zip 文件全部解到目录下，覆盖已有的文件
        /// </summary>
        public static void UnpackFiles(string zipFile, string directory)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Entries with an empty Name are folder entries whose FullName ends in a
                    // slash; they are skipped because Extract creates folders as needed.
                    if (!string.IsNullOrEmpty(entry.Name))
                        Extract(entry, Path.Combine(directory, entry.FullName));
                }
            }
        }

        /// <summary>
        /// 只解出名为 fileName 的文件；包中没有时返回 false
        /// </summary>
        public static bool UnpackSpecifiedFiles(string zipFile, string directory, string fileName)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                // Matches the bare entry name case-insensitively anywhere in the archive and takes
                // the first match; the folder path in FullName is kept on extraction.
                ZipArchiveEntry entry = archive.Entries.FirstOrDefault(e => string.Equals(e.Name, fileName, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    return false;
                Extract(entry, Path.Combine(directory, entry.FullName));
                return true;
            }
        }

        /// <summary>
        /// 解出第一个扩展名为 extension 的文件，保存为目录下的 temp.扩展名；包中没有时返回 false
        /// </summary>
        public static bool UnpackSpecifiedFilesExt(string zipFile, string directory, string extension)
        {
            // Normalizes the extension to a single leading dot, so "csv" and ".csv" behave alike.
            extension = "." + extension.TrimStart('.');
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                ZipArchiveEntry entry = archive.Entries.FirstOrDefault(e => string.Equals(Path.GetExtension(e.Name), extension, StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    return false;
                // The entry's own name is discarded: the file always becomes temp plus the
                // extension and overwrites an earlier one.
                Extract(entry, Path.Combine(directory, "temp" + extension));
                return true;
            }
        }

        private static void Extract(ZipArchiveEntry entry, string fileName)
        {
            // CreateDirectory does nothing when the folder exists; true lets ExtractToFile
            // overwrite an existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            entry.ExtractToFile(fileName, true);
        }
    }
}
