/*
 * Resolves a folder layout beside the running executable and builds helpers on it: plain-text and
 * XML key/value settings files, daily exception logs, text line files, the local MAC address, a
 * process restart and a redirect check on web responses. The static constructor sets the
 * executable, data, download, plugin and settings folders once and creates any that are missing,
 * so every member can use those paths straight away. Further folders are created on demand each
 * time their property is read. The settings helpers resolve names against SettingsPath, and the
 * XML pair writes and reads the same Items/Item layout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Net;
using System.Reflection;
using System.Xml;

namespace JSON.GTA
{
    public static class AppUtility
    {
        /// <summary>
        /// Setting file name; passed to ReadForSetting or SaveForSetting, it resolves to
        /// DefaultBrowser.txt inside the Settings folder beside the executable.
        /// </summary>
        public const string SettingForDefaultBrowser = "DefaultBrowser.txt";

        /// <summary>
        /// Runs once before the first use of any member, so the four fixed folders exist before any
        /// path property is read; the executable comes from the entry assembly, not from the
        /// calling one.
        /// </summary>
        static AppUtility()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            ExecFile = assembly.Location;
            ExecPath = Path.GetDirectoryName(ExecFile);
            DataPath = Path.Combine(ExecPath, "Data");
            if (!Directory.Exists(DataPath))
            {
                Directory.CreateDirectory(DataPath);
            }
            DownloadPath = Path.Combine(ExecPath, "Download");
            if (!Directory.Exists(DownloadPath))
            {
                Directory.CreateDirectory(DownloadPath);
            }
            PluginsPath = Path.Combine(ExecPath, "Plugins");
            if (!Directory.Exists(PluginsPath))
            {
                Directory.CreateDirectory(PluginsPath);
            }
            SettingsPath = Path.Combine(ExecPath, "Settings");
            if (!Directory.Exists(SettingsPath))
            {
                Directory.CreateDirectory(SettingsPath);
            }
        }

        /// <summary>
        /// Full path of the entry assembly file, which Restart launches again.
        /// </summary>
        public static string ExecFile { get; private set; }

        public static string ExecPath { get; private set; }

        public static string DataPath { get; private set; }

        public static string DownloadPath { get; private set; }

        public static string PluginsPath { get; private set; }

        public static string SettingsPath { get; private set; }

        /// <summary>
        /// Returns the whole file as one string, or an empty string when the file is absent, so
        /// callers cannot tell a missing setting from an empty one.
        /// </summary>
        public static string ReadForSetting(string fileName)
        {
            string path = Path.Combine(SettingsPath, fileName);
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            return string.Empty;
        }

        /// <summary>
        /// A null content still writes the file and leaves it empty, which ReadForSetting then
        /// returns as an empty string.
        /// </summary>
        public static void SaveForSetting(string fileName, string content)
        {
            if (content != null)
            {
                File.WriteAllText(Path.Combine(SettingsPath, fileName), content);
            }
            else
            {
                File.WriteAllText(Path.Combine(SettingsPath, fileName), null);
            }
        }

        /// <summary>
        /// Reads the layout SaveDictionaryForSetting writes: each Item element with a non-blank Key
        /// becomes an entry, and a later Item with the same key replaces the earlier one. Any load
        /// or parse error is swallowed and returns the entries collected so far, so a missing or
        /// broken file yields an empty or partial dictionary instead of an exception.
        /// </summary>
        public static Dictionary<string, string> ReadDictionaryForSetting(string fileName)
        {
            string path = Path.Combine(SettingsPath, fileName);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(path);
                    XmlNodeList nodes = xmlDoc.DocumentElement.GetElementsByTagName("Item");
                    string key;
                    foreach (XmlNode node in nodes)
                    {
                        key = node.GetAttributeValue("Key");
                        if (!string.IsNullOrWhiteSpace(key))
                        {
                            dictionary[key] = node.GetAttributeValue("Value");
                        }
                    }
                }
                catch { }
            }
            return dictionary;
        }

        /// <summary>
        /// Writes datas as an Items root holding one Item per pair, with Key and Value attributes,
        /// and replaces any existing file. Every failure, including a null datas, is reported only
        /// as false.
        /// </summary>
        public static bool SaveDictionaryForSetting(string fileName, Dictionary<string, string> datas)
        {
            string path = Path.Combine(SettingsPath, fileName);
            try
            {
                using (XmlWriter writer = XmlWriter.Create(path))
                {
                    writer.WriteStartElement("Items");
                    foreach (var data in datas)
                    {
                        writer.WriteStartElement("Item");
                        writer.WriteAttributeString("Key", data.Key);
                        writer.WriteAttributeString("Value", data.Value);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Unlike the other setting helpers, this returns a full path and reads nothing; for
        /// example, key "Main" gives Main.settings inside the Settings folder.
        /// </summary>
        public static string GetSettingFileName(string key)
        {
            return Path.Combine(AppUtility.SettingsPath, key + ".settings");
        }

        /// <summary>
        /// 临时图片目录（_temp\Images）
        /// </summary>
        public static string Temp_Images
        {
            // Each get checks for the folder and creates it if it is missing, so the returned path
            // exists when it is handed back; the properties below work the same way.
            get { return EnsureDirectory(Path.Combine(ExecPath, "_temp", "Images")); }
        }

        /// <summary>
        /// 等待上传到 OSS 的图片目录（_temp\UploadOss）
        /// </summary>
        public static string UploadOssLoadPath
        {
            get { return EnsureDirectory(Path.Combine(ExecPath, "_temp", "UploadOss")); }
        }

        /// <summary>
        /// 日志目录（Log）
        /// </summary>
        public static string LogPath
        {
            get { return EnsureDirectory(Path.Combine(ExecPath, "Log")); }
        }

        /// <summary>
        /// 消息自定义分类的设置目录
        /// </summary>
        public static string MessageCustomCategoryPath
        {
            get { return EnsureDirectory(Path.Combine(SettingsPath, "MessageCustomCategory")); }
        }

        /// <summary>
        /// 品牌显示设置的目录
        /// </summary>
        public static string SettingsBrandPath
        {
            get { return EnsureDirectory(Path.Combine(SettingsPath, "Brand")); }
        }

        /// <summary>
        /// Creates the folder when it is missing and returns the same path, so the call can wrap a
        /// path inside an expression.
        /// </summary>
        private static string EnsureDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// 文本文件的各行；文件不存在时返回 null
        /// </summary>
        public static string[] ReadFileForTxt(string fileName)
        {
            return File.Exists(fileName) ? File.ReadAllLines(fileName) : null;
        }

        /// <summary>
        /// 把各行写入文本文件（目录不存在时创建）
        /// </summary>
        public static void SaveFileForTxt(string fileName, string[] lines)
        {
            // GetFullPath resolves a relative fileName against the current directory before its
            // parent folder is created; a null lines array writes an empty file.
            EnsureDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            File.WriteAllLines(fileName, lines ?? new string[0]);
        }

        /// <summary>
        /// 异常的详细信息（类型、消息、堆栈，含内部异常）
        /// </summary>
        public static string ToDetail(this Exception ex)
        {
            var builder = new StringBuilder();
            // Walks from the outermost exception inward and writes two lines for each, so the root
            // cause comes last; a null ex gives an empty string.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                builder.AppendLine(e.GetType().FullName + ": " + e.Message);
                builder.AppendLine(e.StackTrace);
            }
            return builder.ToString();
        }

        /// <summary>
        /// 把异常写入当天的日志文件（Log\yyyyMMdd.log）
        /// </summary>
        public static void WriteLog(string title, Exception ex)
        {
            // The yyyyMMdd name uses the local date, so entries move to a new file when the local
            // day changes.
            string logFile = Path.Combine(LogPath, DateTime.Now.ToString("yyyyMMdd") + ".log");
            // Locking on the type object serializes appends from threads in this process, so
            // entries written through this method do not interleave.
            lock (typeof(AppUtility))
            {
                // Each entry is the timestamp and title on one line, then the ToDetail text, then
                // a further line break that separates it from the next entry.
                File.AppendAllText(logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}{3}{2}", DateTime.Now, title, Environment.NewLine, ToDetail(ex)));
            }
        }

        /// <summary>
        /// 本机第一块在用的网卡的 MAC 地址；没有时为空字符串
        /// </summary>
        public static string GetMacAddress()
        {
            // Picks the first interface, in the order the system lists them, that is up and not
            // loopback; PhysicalAddress.ToString gives its bytes as hex digits with no separators.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
            return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
        }

        /// <summary>
        /// 重新启动程序：启动新的进程，再关闭本程序
        /// </summary>
        public static void Restart()
        {
            // The new process starts before shutdown begins, so both instances run at the same
            // time for a short while.
            Process.Start(ExecFile);
            ShutdownApplication();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShutdownApplication()
        {
            // With no WPF Application the process ends at once with exit code 0; otherwise
            // Shutdown runs on the application's dispatcher and Invoke waits for it, so this can
            // be called from any thread.
            var application = System.Windows.Application.Current;
            if (application == null)
            {
                Environment.Exit(0);
            }
            application.Dispatcher.Invoke(new Action(() => application.Shutdown()));
        }

        /// <summary>
        /// 请求被劫持（返回的是跳转，不是所请求的内容）时抛出 HijackedException
        /// </summary>
        public static void CheckIsHijacked(this WebResponse response)
        {
            // Throws for any HTTP status from 300 to 399, or for any response that carries a
            // Location header whatever its status; for example, a 302 or a 200 with Location both
            // throw, while a non-HTTP response is never checked.
            var http = response as HttpWebResponse;
            if (http != null && ((int)http.StatusCode >= 300 && (int)http.StatusCode < 400 || !string.IsNullOrEmpty(http.Headers[HttpResponseHeader.Location])))
            {
                throw new JSON.GTA.Exceptions.HijackedException();
            }
        }
    }
}
