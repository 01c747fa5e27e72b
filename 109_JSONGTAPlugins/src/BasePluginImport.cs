/*
 * Links a plugin, named by the extent id a subclass returns, to a download tracked by the shared
 * DownloadManager, and loads the plugin's parts with MEF. The constructor looks for an existing
 * download with that id and, if it has already finished, tries to install it. OnDownload either
 * starts a new zip download for the id or resumes the one that exists. When a download raises
 * RequireInstall, the package is extracted into the application path and the downloader is
 * removed. Subclasses supply catalogs through GetCatalogs, and ComposeParts builds an
 * AggregateCatalog from them to fill the subclass's imports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using JSON.GTA.Entity;
using System.ComponentModel.Composition;
using MyDownloader.Core;
using JSON.GTA.Install.Core;
using JSON.GTA.Service;
using System.IO;
using JSON.GTA.Plugins.Verification;
using JSON.GTA.Utilities;

namespace JSON.GTA.Plugins
{
    public abstract class BasePluginImport : ContextBoundObject, IPluginHelper
    {
        #region Field
        /// <summary>
        /// 程序集目录信息集合
        /// </summary>
        private AggregateCatalog _aggregateCatalog;

        /// <summary>
        /// Backing field for DownloadInfo; the getter builds it from PluginDownloader when it is
        /// still null.
        /// </summary>
        private PluginDownloadInfo downloadinfo;
        #endregion

        /// <summary>
        /// The returned id is matched without regard to case against each download's "extentId"
        /// property, and OnDownload parses the same kind of id as a Guid.
        /// </summary>
        protected abstract string GetExtentId();

        #region Constructor
        public BasePluginImport(ONLINE_SHOP shop)
        {
            // Starts as true; DownloadInfo_RequireInstall sets it true again after a successful
            // install.
            ShouldComposeParts = true;
            this.Shop = shop;
            // InitPlugin calls the abstract GetExtentId, so the subclass override runs before the
            // subclass constructor body; the overrides shown return constants and need no subclass
            // state.
            InitPlugin();
        }

        /// <summary>
        /// Leaves Shop null, for helpers such as TranslateHelper that build their plugin folder
        /// from AppContext rather than from a shop.
        /// </summary>
        public BasePluginImport()
            : this(null)
        {
        }

        private void InitPlugin()
        {
            // Picks up a download left from earlier in the session. InstallPlugin only acts on a
            // download that ended at 100% progress, so an unfinished one is left running. Its
            // result is ignored here, so DownloadInfo.State is not updated.
            PluginDownloader = GetDownloader(GetExtentId());
            if (PluginDownloader != null)
            {
                DownloadInfo = PluginDownloadInfo.FromDownloader(PluginDownloader);
                InstallPlugin(PluginDownloader);
            }
        }
        #endregion
        #region Method
        #region Download Plugin
        private static object downloadLocker = new object();
        /// <summary>
        /// 下载更新
        /// </summary>
        public void OnDownload(PluginDownloadEventArgs e)
        {
            // new Guid throws a FormatException when ExtentId is not a GUID string.
            Guid extentGuidId = new Guid(e.ExtentId);
            Downloader loader = GetDownloader(e.ExtentId);

            if (loader == null)
            {
                ModuleClient module = ModuleClient.EnsureInstance();
                string url = module.GetPackageUrl(extentGuidId);
                // Guid.ToString() gives the lower-case hyphenated form, so the file is
                // "<guid>.zip" in lower case. This is why GetDownloader compares ids
                // case-insensitively against the upper-case ExtentId constants.
                string filename = Path.Combine(AppContext.DownloadPath, extentGuidId.ToString() + ".zip");
                Downloader newdownloader = new Downloader(ResourceLocation.FromURL(url), null, filename, 1);
                // GetDownloader finds this download later by "extentId", and InstallPlugin reads
                // "shouldRestart" to decide whether to extract.
                newdownloader.ExtendedProperties["extentId"] = extentGuidId.ToString();
                newdownloader.ExtendedProperties["shouldRestart"] = e.Restart;
                DownloadInfo = PluginDownloadInfo.FromDownloader(newdownloader);
                // Only a newly created downloader gets this handler; the resume branch below does
                // not subscribe.
                DownloadInfo.RequireInstall += DownloadInfo_RequireInstall;
                PluginDownloader = newdownloader;

                // Removes a leftover file with the same name so the download writes a fresh one.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                // Registering with the manager before starting lets GetDownloader find this
                // download on later calls.
                DownloadManager.Instance.Add(newdownloader, false);
                newdownloader.Start();
                DownloadInfo.State = PluginState.Downloading;
            }
            else
            {
                PluginDownloader = loader;
                if (!PluginDownloader.IsWorking())
                {
                    // Only a Paused or Prepared download is restarted; any other idle state is
                    // left as it is.
                    switch (PluginDownloader.State)
                    {
                        case DownloaderState.Paused:
                        case DownloaderState.Prepared:
                            PluginDownloader.Start();
                            break;
                        default:
                            break;
                    }
                }
                // Installs at once if the existing download has already completed.
                InstallPlugin(loader);
            }
        }

        /// <summary>
        /// On success, marks the plugin Installed and sets ShouldComposeParts so its parts are
        /// composed again. On failure, flags the downloader, removes the id from
        /// PluginInstallManage's installed list and saves that list.
        /// </summary>
        void DownloadInfo_RequireInstall(object sender, System.EventArgs e)
        {
            Downloader loader = sender as Downloader;
            if (InstallPlugin(loader))
            {
                DownloadInfo.State = PluginState.Installed;
                ShouldComposeParts = true;
            }
            else
            {
                DownloadInfo.State = PluginState.InstallFail;
                loader.ExtendedProperties["InstallFail"] = true;
                string extentId = loader.ExtendedProperties["extentId"].ToString();
                PluginInstallManage.Instance.InstallPlugins.Remove(extentId);
                PluginInstallManage.Instance.Save();
            }

            // Once the download has finished, the references are dropped so the next OnDownload
            // starts a new download instead of reusing this one.
            if (loader.State == DownloaderState.Ended && loader.Progress >= 100)
            {
                PluginDownloader = null;
                DownloadInfo.Downloader = null;
            }
        }


        /// <summary>
        /// Returns true only when the download ended at 100% or more, "shouldRestart" is false, and
        /// extraction succeeds. When a restart is required, the finished downloader is removed,
        /// false is returned, and the zip stays on disk.
        /// </summary>
        private static bool InstallPlugin(Downloader loader)
        {
            if (loader.State == DownloaderState.Ended && loader.Progress >= 100)
            {
                bool shouldRestart = Convert.ToBoolean(loader.ExtendedProperties["shouldRestart"]);
                if (!shouldRestart)
                {
                    PackageExtract extract = new PackageExtract(loader.LocalFile);
                    extract.AutoDelFile = false;
                    extract.AppPath = AppContext.ExecFile;
                    if (extract.Excute())
                    {
                        InstallManage.Instance.Packages.Remove(Path.GetFileName(loader.LocalFile), PackageType.Program);
                        // The MD5 is computed before the file is deleted, because the hash is read
                        // from that file.
                        loader.ExtendedProperties["MD5"] = FileUtility.GetMD5Hash(loader.LocalFile);
                        if (File.Exists(loader.LocalFile))
                        {
                            File.Delete(loader.LocalFile);
                        }
                        DownloadManager.Instance.RemoveDownload(loader);
                        return true;
                    }
                }
                DownloadManager.Instance.RemoveDownload(loader);
                return false;
            }
            return false;
        }
        #endregion Download Plugin

        #region Compose Part
        /// <summary>
        /// Builds a new AggregateCatalog on every call, so catalogs from earlier calls are dropped.
        /// If GetCatalogs returns null, the catalog stays empty.
        /// </summary>
        protected void InitCatalogs()
        {
            RSPlugins.Culture = AppContext.Culture;
            _aggregateCatalog = new AggregateCatalog();
            IList<ComposablePartCatalog> catalogs = GetCatalogs();
            if (catalogs != null)
            {
                foreach (ComposablePartCatalog item in catalogs)
                {
                    _aggregateCatalog.Catalogs.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns null by default, which gives an empty catalog and no imports.
        /// </summary>
        protected virtual IList<ComposablePartCatalog> GetCatalogs()
        {
            return null;
        }

        /// <summary>
        /// Runs InitCatalogs first so the container sees the current plugin folder. The container
        /// is disposed once composition ends.
        /// </summary>
        public virtual void ComposeParts()
        {
            InitCatalogs();

            using (CompositionContainer container = new CompositionContainer(_aggregateCatalog))
            {
                try
                {
                    // Any exception from composition is caught and discarded, so a plugin that
                    // fails to load does not reach the caller.
                    container.ComposeParts(this);
                }
                catch
                {
                }
            }
        }

        #endregion Compose Part
        #endregion Method

        /// <summary>
        /// Stays empty unless a subclass sets it or overrides ExtentFolder.
        /// </summary>
        private string extentFolder = string.Empty;

        #region Property
        protected ONLINE_SHOP Shop { get; set; }
        public virtual string ExtentFolder
        {
            get
            {
                return extentFolder;
            }
            protected set
            {
                extentFolder = value;
            }
        }

        #region MyRegion
        protected AggregateCatalog AggregateCatalog
        {
            get
            {
                return _aggregateCatalog;
            }
        }
        #endregion

        #region Downloader
        protected Downloader PluginDownloader { get; set; }

        public PluginDownloadInfo DownloadInfo
        {
            get
            {
                if (downloadinfo == null && PluginDownloader != null)
                {
                    downloadinfo = PluginDownloadInfo.FromDownloader(PluginDownloader);
                }
                return downloadinfo;
            }
            private set
            {
                downloadinfo = value;
            }
        }

        /// <summary>
        /// Scans the manager's downloads in order and returns the first one whose "extentId"
        /// matches without regard to case. Returns null for a null or empty id, when the manager
        /// has no download list, or when nothing matches.
        /// </summary>
        public static Downloader GetDownloader(string extentId)
        {
            if (!string.IsNullOrEmpty(extentId) && DownloadManager.Instance.Downloads != null)
            {
                foreach (var item in DownloadManager.Instance.Downloads)
                {
                    if (item.ExtendedProperties.ContainsKey("extentId") && string.Compare(item.ExtendedProperties["extentId"].ToString(), extentId.ToString(), true) == 0)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public static PluginDownloadInfo GetDownloaderInfo(string extentId)
        {
            Downloader loader = GetDownloader(extentId);
            if (loader != null)
            {
                return PluginDownloadInfo.FromDownloader(loader);
            }
            return null;
        } 
        #endregion Downloader
        /// <summary>
        /// This class sets the flag but never reads it.
        /// </summary>
        public bool ShouldComposeParts { get; set; }
        #endregion

        /// <summary>
        /// Hands this helper and the flags to PluginVerifyCore, which makes the decision.
        /// </summary>
        public bool CheckPlugin(bool checkPermission, bool checkInstall,bool onlyCheck=false)
        {
            return PluginVerifyCore.CheckPlugin(this, checkPermission, checkInstall, onlyCheck);
        }

        /// <summary>
        /// Checks both permission and installation.
        /// </summary>
        public bool CheckPlugin(bool onlyCheck = false)
        {
            return this.CheckPlugin(true, true, onlyCheck);
        }
    }
}
