/*
 * Checks a server for newer numbered update packages, downloads them and verifies each by SHA-256,
 * then unpacks them, all through one shared instance whose UpgradeMessage reports progress to
 * bound UI. Start either hands an existing staging folder straight to the external upgrader or
 * runs start on a worker thread through ThreadProxy, with any error shown by StartCallback. start
 * reads the local version, fetches the item XML, downloads every newer item in ascending version
 * order, then unpacks each either into the executable folder or into staging with a Version.txt
 * marker. If staging exists afterwards, Upgrade launches the upgrader on the UI thread. The
 * counters CurrentIndex, TotalCount and DownloadProgress all pass through OnMessageChanged to
 * rebuild the message.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using WebClientTimeout = JSON.GTA.Caching.WebClientWithTimeout;

#endregion Usings

namespace JSON.GTA.View.Utility
{
    internal class SoftwareUpgrade : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged, reached through the explicit add and remove
        /// accessors below.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// One-based position of the package being handled; reset to 0 before each phase and
        /// incremented before an item is processed, so it counts items started.
        /// </summary>
        private int _currentIndex;
        private int _totalCount;
        /// <summary>
        /// Percent of the current package, from 0 to 100, that is added to the overall percentage.
        /// </summary>
        private double _downlaodProgress;
        private String _upgradeMessage;
        /// <summary>
        /// True during the download phase and false while unpacking; selects which progress wording
        /// OnMessageChanged uses.
        /// </summary>
        private bool _isDownlaod;
        /// <summary>
        /// Staging folder under the download path; if it exists, unpacked files are waiting for the
        /// external upgrader.
        /// </summary>
        private readonly String _tempDirectory;

        #region Singleton

        /// <summary>
        /// Built eagerly by the static initializer; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static readonly SoftwareUpgrade _current = new SoftwareUpgrade();

        public static SoftwareUpgrade Current
        {
            get { return _current; }
        }

        #endregion Singleton

        #region Events

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            // A null delegate means there are no subscribers, so nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The setters of these three counters ignore unchanged values and otherwise rebuild the
        /// message, so one real change raises at most one UpgradeMessage notification.
        /// </summary>
        private int CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                if (_currentIndex != value)
                {
                    _currentIndex = value;
                    OnMessageChanged();
                }
            }
        }

        private int TotalCount
        {
            get { return _totalCount; }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    OnMessageChanged();
                }
            }
        }

        private double DownloadProgress
        {
            get { return _downlaodProgress; }
            set
            {
                if (_downlaodProgress != value)
                {
                    _downlaodProgress = value;
                    OnMessageChanged();
                }
            }
        }

        public void OnMessageChanged()
        {
            // Nothing is written until start sets a package count, so any text set earlier, such
            // as the message from Start, stays in place.
            if (TotalCount > 0)
            {
                if (TotalCount == CurrentIndex && DownloadProgress == 100)
                {
                    UpgradeMessage = "更新包已经全部下载完成";
                }
                else if (IsDownlaod)
                {
                    // Each package counts as 100 units, and CurrentIndex is already incremented
                    // for the running item: the second of four at 50 percent gives (2*100+50)/4 =
                    // 62.5.
                    UpgradeMessage = String.Format("下载更新包…{0:0.00}%", ((CurrentIndex * 100) + DownloadProgress) / TotalCount);
                }
                else
                {
                    UpgradeMessage = String.Format("解压更新包…{0:0.00}%", ((CurrentIndex * 100) + DownloadProgress) / TotalCount);
                }
            }
        }

        /// <summary>
        /// Bindable status text; assigning the same string again raises no event.
        /// </summary>
        public String UpgradeMessage
        {
            get { return _upgradeMessage; }
            set
            {
                if (_upgradeMessage != value)
                {
                    _upgradeMessage = value;
                    OnPropertyChanged("UpgradeMessage");
                }
            }
        }

        /// <summary>
        /// The notification uses the UpgradeMessage name, but the text is rebuilt only when a
        /// counter setter calls OnMessageChanged.
        /// </summary>
        public bool IsDownlaod
        {
            get { return _isDownlaod; }
            set
            {
                if (_isDownlaod != value)
                {
                    _isDownlaod = value;
                    OnPropertyChanged("UpgradeMessage");
                }
            }
        }

        #endregion Events

        /// <summary>
        /// One package entry parsed from an Item element of the server XML; read-only after
        /// construction.
        /// </summary>
        private class UpgradeItem
        {
            public int Version { get; private set; }

            public bool IsDirectly { get; private set; }

            public String SHA256 { get; private set; }

            public String GetFileName()
            {
                // Archives are stored as the version number with a .dat extension, so a later run
                // can reuse a file whose hash still matches.
                return Path.Combine(AppUtility.DownloadPath, Version + ".dat");
            }

            public String GetDirectory()
            {
                return Path.Combine(AppUtility.DownloadPath, SHA256);
            }

            public String[] DownloadUrls { get; private set; }

            /// <summary>
            /// Version, SHA256 and DownloadUrls are required and checked in that order; IsDirectly
            /// is optional and is true only for a case-insensitive "true".
            /// </summary>
            public UpgradeItem(XmlNode node)
            {
                var versionValue = node.GetAttributeValue("Version");
                var shaValue = node.GetAttributeValue("SHA256");
                var downloadUrls = node.GetAttributeValue("DownloadUrls");
                if (String.IsNullOrWhiteSpace(versionValue))
                {
                    throw new ArgumentNullException("Version", "Version不能为空");
                }
                if (String.IsNullOrWhiteSpace(shaValue))
                {
                    throw new ArgumentNullException("SHA256", "SHA256不能为空");
                }
                else if (String.IsNullOrWhiteSpace(downloadUrls))
                {
                    throw new ArgumentNullException("DownloadUrls", "DownloadUrls不能为空");
                }
                int value;
                // Version must parse as an int above zero; "0", "-3" or "abc" all throw.
                if (int.TryParse(versionValue, out value) && value > 0)
                {
                    Version = value;
                }
                else
                {
                    throw new ArgumentNullException("Version", "Version必须为正整数");
                }
                SHA256 = shaValue;
                // Mirrors are separated by semicolons and empty segments are dropped, so "a;;b;"
                // yields two URLs.
                DownloadUrls = downloadUrls.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                IsDirectly = (String.Compare(node.GetAttributeValue("IsDirectly"), "true", true) == 0);
            }
        }

        /// <summary>
        /// Chooses the starting mirror index for each download.
        /// </summary>
        private readonly Random random = new Random();

        private SoftwareUpgrade()
        {
            _tempDirectory = Path.Combine(AppUtility.DownloadPath, "_temp");
        }

        private String GetUpgradeUri(int memberId, int level)
        {
            // Id is left out for a memberId of zero or less, and the Ticks value makes each
            // request URL different.
            var idStr = (memberId > 0) ? String.Format("&Id={0}", memberId) : "";
            var downloadUri = String.Format("{0}upgrade.ashx?t={1}{2}&level={3}", JSON.GTA.Utilities.WebUtility.GetApiUri(), DateTime.Now.Ticks, idStr, level);
            return downloadUri;
        }

        /// <summary>
        /// An existing staging folder is treated as a pending upgrade and launched at once without
        /// contacting the server; otherwise the check runs off the calling thread. A level above
        /// zero turns "already up to date" into an error.
        /// </summary>
        public void Start(int memberId, int level = 0)
        {
            if (Directory.Exists(_tempDirectory))
            {
                UpgradeMessage = "检测到已有更新文件,正在更新....";
                Upgrade();
            }
            else
            {
                ThreadProxy.Execute<int, int>(start, memberId, level, StartCallback, null);
            }
        }

        private static void Upgrade()
        {
            // When called from a worker thread, this method re-invokes itself through the
            // dispatcher, so Process.Start and the dialog run on the UI thread.
            if (Application.Current.IsUIThread())
            {
                if (File.Exists(Path.Combine(AppUtility.ExecPath, "JSON.GTA.Upgrade.exe")))
                {
                    Process.Start(new ProcessStartInfo(Path.Combine(AppUtility.ExecPath, "JSON.GTA.Upgrade.exe")));
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage("更新出错，丢失“JSON.GTA.Upgrade.exe”文件，请到官网下载绿色版将该文件复制到安装目录或联系客服。", null);
                }
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(Upgrade));
            }
        }

        private void StartCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void start(int memberId, int level)
        {
            var version = GetVersion();
            var upgradeItems = GetUpgradeItems(version, memberId, level);
            // An empty list means nothing is newer than the local version.
            if (upgradeItems.Length > 0)
            {
                // The counters are set before the loop, so the first increment yields CurrentIndex
                // 1.
                TotalCount = upgradeItems.Length;
                IsDownlaod = true;
                CurrentIndex = 0;
                MessageBoxHelper.ShowMessage("发现新版本", "正在准备新版本的更新文件……", false);
                foreach (var item in upgradeItems)
                {
                    DownloadProgress = 0;
                    CurrentIndex++;
                    // Each package gets two attempts; DownloadFile deletes a file that fails the
                    // hash, so the second attempt downloads it again.
                    if (!DownloadFile(item))
                    {
                        if (!DownloadFile(item))
                        {
                            throw new Exception(String.Format("第{0}个更新包下载或校验MD5失败，请检查网络", item.Version));
                        }
                    }
                }
                // Staging is cleared before unpacking, so only this run's files reach the
                // upgrader.
                if (Directory.Exists(_tempDirectory))
                {
                    Directory.Delete(_tempDirectory, true);
                }
                // Switch to the unpack phase and restart the count for the progress message.
                IsDownlaod = false;
                CurrentIndex = 0;
                var versionFile = Path.Combine(_tempDirectory, "Version.txt");
                foreach (var item in upgradeItems)
                {
                    CurrentIndex++;
                    var fileName = item.GetFileName();
                    // Direct items are extracted over the install folder and the others into
                    // staging; because items are in ascending order, Version.txt in staging ends
                    // up with the highest non-direct version.
                    if (item.IsDirectly)
                    {
                        UnpackFiles(fileName, AppUtility.ExecPath);
                    }
                    else
                    {
                        UnpackFiles(fileName, _tempDirectory);
                        File.WriteAllText(versionFile, item.Version.ToString());
                    }
                    // The archive is removed only after a successful extraction; an exception
                    // earlier leaves it in place for hash-checked reuse next time.
                    File.Delete(fileName);
                }
                // Staging exists only if at least one item was not direct, so an all-direct
                // upgrade finishes without launching the upgrader.
                if (Directory.Exists(_tempDirectory))
                {
                    Upgrade();
                }
            }
            else if (level > 0)
            {
                throw new Exception("当前版本已最新！");
            }
        }

        /// <summary>
        /// Extracts every entry of the zip archive into dir and creates folders as needed; it
        /// either returns true or throws.
        /// </summary>
        private Boolean UnpackFiles(String file, String dir)
        {
            if (!File.Exists(file)) throw new FileNotFoundException("无法找到文件：" + file, file);
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(file)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // An entry name may include a folder part; an entry that is only a folder has
                    // an empty file name and just creates its directory.
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    if (directoryName != String.Empty)
                    {
                        // Every path goes through GetEntryPath, which throws if an entry would
                        // resolve outside dir.
                        Directory.CreateDirectory(GetEntryPath(dir, directoryName));
                    }
                    if (fileName != String.Empty)
                    {
                        using (FileStream writer = File.Create(GetEntryPath(dir, theEntry.Name)))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            // Copies in 2048-byte chunks until Read returns 0 at the end of the
                            // entry.
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    writer.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            writer.Close();
                        }
                    }
                }
                s.Close();
            }
            return true;
        }

        private static String GetEntryPath(String baseDir, String entryName)
        {
            // The root is made a full path ending in a separator, so the prefix test cannot match
            // a sibling such as "dir2" for "dir". With root C:\app\, the entry "..\x" resolves to
            // C:\x and throws InvalidDataException.
            var root = Path.GetFullPath(baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(Path.Combine(root, entryName));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("更新包中包含无效的文件路径：" + entryName);
            }
            return fullPath;
        }

        private Boolean DownloadFile(UpgradeItem item)
        {
            // Starts from a random mirror. An existing file whose hash matches, compared
            // case-insensitively, skips the download.
            var index = random.Next(item.DownloadUrls.Length);
            var downloadFileName = item.GetFileName();
            if (File.Exists(downloadFileName) && String.Compare(item.SHA256, ComputeSHA256Hash(downloadFileName), true) == 0)
            {
                return true;
            }
            NormalDownloadFile(downloadFileName, item.DownloadUrls, ref index);
            if (String.Compare(item.SHA256, ComputeSHA256Hash(downloadFileName), true) == 0)
            {
                return true;
            }
            // On a hash mismatch the file is deleted and false is returned, which lets the caller
            // retry from scratch.
            File.Delete(downloadFileName);
            return false;
        }

        /// <summary>
        /// Rotates through mirrors starting at uriIndex. After failure i it waits i seconds and
        /// moves to the next mirror, and it rethrows once failures reach twice the mirror count.
        /// With two mirrors it waits 1, 2 and 3 seconds, then rethrows on the fourth failure.
        /// </summary>
        private void NormalDownloadFile(String downloadFileName, String[] downloadUris, ref int uriIndex)
        {
            var i = 0;
            while (true)
            {
                try
                {
                    using (var client = new WebClientTimeout(300000))
                    {
                        client.Headers["Referer"] = "https://www.vendor.example";
                        // The modulo keeps the growing index inside the array.
                        client.DownloadFile(downloadUris[uriIndex % downloadUris.Length], downloadFileName);
                    }
                }
                catch
                {
                    i++;
                    if (i < downloadUris.Length * 2)
                    {
                        Thread.Sleep(1000 * i);
                        uriIndex++;
                        continue;
                    }
                    else
                    {
                        throw;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Resumable variant that appends to any partial file in ranges the size of the 204800-byte
        /// buffer and updates DownloadProgress after each chunk.
        /// </summary>
        private void BreakpointDownloadFile(String downloadFileName, String[] downloadUris, ref int uriIndex)
        {
            String url;
            using (var stream = new FileStream(downloadFileName, FileMode.OpenOrCreate))
            {
                var bytes = new byte[204800];
                stream.Position = stream.Length;
                // totalSize starts at Int32.MaxValue so the loop runs until the first response
                // gives the real size.
                long totalSize = Int32.MaxValue;
                while (true)
                {
                    int c;
                    var t = 0;
                    while (true)
                    {
                        url = downloadUris[uriIndex % downloadUris.Length];
                        try
                        {
                            if (stream.Length < totalSize)
                            {
                                c = DownloadData(url, stream.Length, out totalSize, bytes);
                                // A chunk is accepted only if it fills the buffer or ends exactly
                                // at the total size; a short read anywhere else is treated as a
                                // failure and retried.
                                if (c == bytes.Length || stream.Length + c == totalSize)
                                {
                                    stream.Write(bytes, 0, c);
                                    DownloadProgress = stream.Length * 100.0 / totalSize;
                                    // A success resets the failure count, so the limit of three
                                    // times the mirror count applies only to consecutive failures.
                                    t = 0;
                                }
                                else
                                {
                                    throw new TimeoutException();
                                }
                            }
                            else
                            {
                                // Exits once the file reaches the reported total size.
                                break;
                            }
                        }
                        catch
                        {
                            t++;
                            if (t < downloadUris.Length * 3)
                            {
                                Thread.Sleep(t * 1000);
                                uriIndex++;
                                continue;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    break;
                }
                stream.Close();
            }
        }

        /// <summary>
        /// Asks for bytes start through start plus buffer length minus 1 with a Range header, then
        /// reads until the stream ends or the buffer is full, and returns the byte count.
        /// </summary>
        private int DownloadData(String uriString, long start, out long totalSize, byte[] buffer)
        {
            var request = (HttpWebRequest)WebRequest.Create(uriString);
            request.Timeout = 10000;
            request.ReadWriteTimeout = 20000;
            request.AddRange(start, start + buffer.Length - 1);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // The number after the slash in Content-Range is the full file length.
                    totalSize = GetTotalSize(response.Headers[HttpResponseHeader.ContentRange]);
                    using (var reader = response.GetResponseStream())
                    {
                        int c, i = 0;
                        while (reader.CanRead)
                        {
                            c = reader.Read(buffer, i, buffer.Length - i);
                            if (c > 0)
                            {
                                i += c;
                            }
                            else
                            {
                                break;
                            }
                        }
                        return i;
                    }
                }
            }
            catch (WebException e)
            {
                if (e.Response != null)
                {
                    totalSize = GetTotalSize(e.Response.Headers[HttpResponseHeader.ContentRange]);
                    if (start >= totalSize)
                    {
                        return 0;
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Parses "bytes 0-204799/1048576" into 1048576. A missing header, a slash at position 0 or
        /// missing, or a "*" total all throw.
        /// </summary>
        private Int64 GetTotalSize(String contentRange)
        {
            if (!String.IsNullOrWhiteSpace(contentRange))
            {
                var i = contentRange.IndexOf("/");
                Int64 size;
                if (i > 0 && Int64.TryParse(contentRange.Substring(i + 1), out size))
                {
                    return size;
                }
            }
            throw new Exception("无法获取更新包文件的大小");
        }

        /// <summary>
        /// Returns the lowercase hex digest, 64 characters long, which callers compare
        /// case-insensitively.
        /// </summary>
        private String ComputeSHA256Hash(String fileName)
        {
            using (var fileStream = new FileStream(fileName, FileMode.Open))
            {
                using (var sha = SHA256.Create())
                {
                    var hashBytes = sha.ComputeHash(fileStream);
                    sha.Clear();
                    StringBuilder hashStr = new StringBuilder();
                    foreach (byte c in hashBytes)
                    {
                        hashStr.Append(c.ToString("x2"));
                    }
                    return hashStr.ToString();
                }
            }
        }

        /// <summary>
        /// Every Item element must parse or the whole check throws. Only versions above
        /// currentVersion are kept, sorted ascending: local 5 with items 7, 6 and 5 gives 6 then 7.
        /// </summary>
        private UpgradeItem[] GetUpgradeItems(int currentVersion, int memberId, int level)
        {
            var document = GetUpgradeXmlDecument(memberId, level);
            if (document != null)
            {
                XmlNodeList list = document.GetElementsByTagName("Item");
                List<UpgradeItem> upgradeList = new List<UpgradeItem>();
                foreach (XmlNode item in list)
                {
                    upgradeList.Add(new UpgradeItem(item));
                }
                return upgradeList.Where(i => i.Version > currentVersion).OrderBy(i => i.Version).ToArray();
            }
            throw new Exception("无法访问到更新服务器");
        }

        private XmlDocument GetUpgradeXmlDecument(int memberId, int level)
        {
            Exception ex = new Exception("更新时出现未知错误");
            // Sets WebUtility.NetworkKind to each NetworkKinds value in turn and returns the first
            // response that parses. Only WebExceptions move on to the next kind; an XML parse
            // error propagates at once.
            foreach (var item in Enum.GetValues(typeof(NetworkKinds)))
            {
                JSON.GTA.Utilities.WebUtility.NetworkKind = (NetworkKinds)item;
                using (var client = new WebClient())
                {
                    try
                    {
                        var request = (HttpWebRequest)WebRequest.Create(GetUpgradeUri(memberId, level));
                        request.Timeout = 5000;
                        using (var response = (HttpWebResponse)request.GetResponse())
                        {
                            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                            {
                                String text = reader.ReadToEnd();
                                XmlDocument doc = new XmlDocument();
                                // With no resolver, external DTDs and entities referenced by the
                                // response are not fetched.
                                doc.XmlResolver = null;
                                doc.LoadXml(text);
                                return doc;
                            }
                        }
                    }
                    catch (WebException e)
                    {
                        ex = e;
                    }
                }
            }
            // This is the last WebException, or the generic unknown-error exception if no kind was
            // tried.
            throw ex;
        }

        /// <summary>
        /// Reads Version.txt beside the executable, allowing surrounding whitespace. A missing or
        /// non-integer file yields 0, so every valid server item counts as newer.
        /// </summary>
        private int GetVersion()
        {
            var verFile = Path.Combine(AppUtility.ExecPath, "Version.txt");
            if (File.Exists(verFile))
            {
                var verStr = File.ReadAllText(verFile);
                int ver;
                if (int.TryParse(verStr, out ver))
                {
                    return ver;
                }
            }
            return 0;
        }
    }
}
