/*
 * Runs update checks on a background thread: once at start if asked, then every CheckFrequency or
 * whenever Continue is called, until StopLoop. Each check rebuilds the installed-version
 * configuration and asks GetUpdates for the items to install, in order. It then raises NoUpdate,
 * or raises updateDetected followed by RequireUpdate with one download file per item, unless the
 * handler prohibits the update. checkLoopStarted and checkLoopFinished bracket each check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace JSON.GTA.Update.Core
{
    /// <summary>
    /// 检查更新的循环：从更新源（appcast）读出比已安装版本新的主版本、修订版或数据包，
    /// 引发 updateDetected 由处理者决定下一步，然后引发 RequireUpdate（要下载的文件）或 NoUpdate
    /// </summary>
    public class Sparkle
    {
        private readonly string _referenceAssembly;
        /// <summary>
        /// Auto-reset, so one Set wakes the waiting loop once; Continue and StopLoop both use it to
        /// end the wait early.
        /// </summary>
        private readonly AutoResetEvent _checkEvent = new AutoResetEvent(false);
        private Thread _loopThread;
        /// <summary>
        /// Volatile because StopLoop sets it from another thread while the loop reads it.
        /// </summary>
        private volatile bool _stop;

        /// <summary>
        /// 程序目录
        /// </summary>
        public static string ExecDirecotry { get; set; }

        /// <param name="appCastUrl">更新源地址（程序配置 UpdateServer）</param>
        /// <param name="referenceAssembly">主程序文件，由它的版本判断已安装的版本</param>
        public Sparkle(string appCastUrl, string referenceAssembly)
        {
            _AppCastUrl = appCastUrl;
            _referenceAssembly = referenceAssembly;
            CheckFrequency = TimeSpan.FromHours(24);
        }

        /// <summary>
        /// 更新源地址
        /// </summary>
        public string _AppCastUrl;

        /// <summary>
        /// 两次检查的间隔
        /// </summary>
        public TimeSpan CheckFrequency { get; set; }

        public bool ShowDiagnosticWindow { get; set; }

        /// <summary>
        /// 是否接受任何 https 证书（不接受）
        /// </summary>
        public bool TrustEverySSLConnection { get; set; }

        public event UpdateDetected updateDetected;

        public event EventHandler<RequireUpdateEventArgs> RequireUpdate;

        public event EventHandler NoUpdate;

        public event LoopStartedOperation checkLoopStarted;

        public event LoopFinishedOperation checkLoopFinished;

        /// <summary>
        /// 开始检查循环；doInitialCheck 为真时立即检查一次
        /// </summary>
        public void StartLoop(bool doInitialCheck)
        {
            // A second call while a loop thread exists does nothing.
            if (_loopThread != null)
                return;
            _stop = false;
            _loopThread = new Thread(() =>
            {
                if (doInitialCheck)
                    Check();
                while (!_stop)
                {
                    // Returns on a Set or after CheckFrequency; the flag is tested again so that
                    // StopLoop does not trigger one last check.
                    _checkEvent.WaitOne(CheckFrequency);
                    if (!_stop)
                        Check();
                }
                _loopThread = null;
            });
            _loopThread.IsBackground = true;
            _loopThread.Start();
        }

        /// <summary>
        /// 立即再检查一次
        /// </summary>
        public void Continue()
        {
            _checkEvent.Set();
        }

        public void StopLoop()
        {
            _stop = true;
            _checkEvent.Set();
        }

        private void Check()
        {
            if (checkLoopStarted != null)
                checkLoopStarted(this);
            // Stays None when there is nothing to install or the feed cannot be reached.
            UpdateType found = UpdateType.None;
            try
            {
                var config = new NetSparkleConfiguration(_referenceAssembly);
                IList<NetSparkleAppCastItem> items = GetUpdates(config);
                if (items.Count == 0)
                {
                    if (NoUpdate != null)
                        NoUpdate(this, EventArgs.Empty);
                }
                else
                {
                    // The first item decides the reported type: the main version, the revision, or
                    // the first data package.
                    found = items[0].UpdateType;
                    var e = new UpdateDetectedEventArgs(items[0], config);
                    if (updateDetected != null)
                        updateDetected(this, e);
                    // Only prohibitUpdate stops the download request; any other NextAction,
                    // including the default, lets it go ahead.
                    if (e.NextAction != nNextUpdateAction.prohibitUpdate && RequireUpdate != null)
                        RequireUpdate(this, new RequireUpdateEventArgs(items.Select(i => new UpdateDownloadFile(i)).ToList()));
                }
            }
            catch (WebException)
            {
                // 更新源暂时不能访问，下次再检查
            }
            if (checkLoopFinished != null)
                checkLoopFinished(this, found);
        }

        /// <summary>
        /// 要安装的更新（按安装顺序）：有新的主版本时为该版本及其数据包；
        /// 否则有新的修订版时为该修订版及其数据包；否则为当前版本未安装的数据包
        /// </summary>
        public IList<NetSparkleAppCastItem> GetUpdates(NetSparkleConfiguration config)
        {
            var cast = new NetSparkleAppCast(_AppCastUrl, config);
            var result = new List<NetSparkleAppCastItem>();
            // Version strings need at least three parts, since ToString(3) throws
            // ArgumentException otherwise.
            Version installed = new Version(config.InstalledVersion);
            NetSparkleAppCastItem latest = cast.GetLatestVersion();
            Version latestVersion = new Version(latest.Version);
            if (new Version(latestVersion.ToString(3)) > new Version(installed.ToString(3)))
            {
                latest.UpdateType = UpdateType.MainVersion;
                result.Add(latest);
                AddRange(result, latest.Data);
                return result;
            }
            NetSparkleAppCastItem revision = cast.GetLastRevisions();
            if (revision != null && new Version(revision.Version) > installed)
            {
                result.Add(revision);
                AddRange(result, revision.Data);
                return result;
            }
            // With no newer main version or revision, data packages are offered only when the
            // installed program matches the latest main version; an installed version ahead of the
            // feed gets nothing.
            if (latestVersion.ToString(3) == installed.ToString(3))
                AddRange(result, latest.Data);
            return result;
        }

        private static void AddRange(List<NetSparkleAppCastItem> result, IList<NetSparkleAppCastItem> items)
        {
            if (items != null)
                result.AddRange(items);
        }
    }
}
