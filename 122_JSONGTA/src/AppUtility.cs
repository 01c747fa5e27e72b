using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;

namespace JSON.GTA
{
    public static class AppUtility
    {
        public const string SettingForDefaultBrowser = "DefaultBrowser.txt";

        /// <summary>
        /// Runs once, before first use of any member, and creates the Data, Download, Plugins and
        /// Settings folders next to the entry executable. Any later path built from SettingsPath
        /// relies on that folder already existing.
        /// </summary>
        static AppUtility()
        {
            // GetEntryAssembly returns null when no managed entry assembly exists, so the Location
            // read below would throw and this type would fail to initialise.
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

        public static string ExecFile { get; private set; }

        public static string ExecPath { get; private set; }

        public static string DataPath { get; private set; }

        public static string DownloadPath { get; private set; }

        public static string PluginsPath { get; private set; }

        public static string SettingsPath { get; private set; }

        /// <summary>
        /// Returns an empty string both when the file is missing and when it exists but is empty,
        /// so callers cannot tell the two apart.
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
        /// A null content still writes the file and leaves it empty, so a later read returns an
        /// empty string rather than failing.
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
        /// Reads an "Items" document of "Item" elements with Key and Value attributes. A missing
        /// file, malformed XML or any failure while reading yields an empty dictionary or the
        /// entries read so far.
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
                        // Items with a blank or whitespace key are skipped; a repeated key keeps
                        // the value of its last occurrence.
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
        /// Writes the layout ReadDictionaryForSetting expects and returns false instead of throwing
        /// on any failure, including a null dictionary.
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
        /// Returns a full path, not a bare name, so it must not be passed to ReadForSetting or
        /// SaveForSetting, which combine with SettingsPath again.
        /// </summary>
        public static string GetSettingFileName(string key)
        {
            return Path.Combine(AppUtility.SettingsPath, key + ".settings");
        }

        /// <summary>
        /// 请求被劫持（返回的是跳转，不是所请求的内容）时抛出 HijackedException
        /// </summary>
        public static void CheckIsHijacked(this WebResponse response)
        {
            var http = response as HttpWebResponse;
            if (http != null && ((int)http.StatusCode >= 300 && (int)http.StatusCode < 400 || !string.IsNullOrEmpty(http.Headers[HttpResponseHeader.Location])))
            {
                throw new JSON.GTA.Exceptions.HijackedException();
            }
        }
    }
}
