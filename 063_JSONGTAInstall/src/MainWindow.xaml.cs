/*
 * Runs an updater window that checks for updates, downloads packages and installs them, moving
 * between these steps through the Mode property, whose value also picks the window title and
 * content template. In CheckUpdate mode the load handler asks SoftWareUpdate for updates. A
 * RequireUpdate reply queues and starts downloads, and the download collection's Finish event then
 * switches to InstallPackage mode. Before installing, a named mutex "JSON.GTA.View" is probed: if
 * another handle to it is open, the window finishes and asks for ExecPath to be restarted instead.
 * Installation validates the package list, runs InstallPackages on a thread-pool thread, and lets
 * UpdateCallBack close the window on success. Closing is cancelled, and the window only hides to
 * the tray, until isFinish is set; OnClosed may relaunch ExecPath before it ends the process.
 */
namespace JSON.GTA.Install
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using JSON.GTA.Install.Core;
    using JSON.GTA.Plugins.Verification;
    using JSON.GTA.Update.Core;
    using JSON.GTA.View.Utility;
    using MyDownloader.Core;
    using Application = System.Windows.Application;
    using ResourceLocation = MyDownloader.Core.ResourceLocation;
    using MessageBox = System.Windows.MessageBox;
    using Process = System.Diagnostics.Process;
    using ContextMenu = System.Windows.Forms.ContextMenu;
    using TextBox = System.Windows.Controls.TextBox;
    using System.Windows.Controls;
    using System.Resources;
    using System.Drawing;

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Outcome of the install run. It starts true, the first failed step sets it false, and
        /// OnClosed reads it to pass "Update false" when relaunching. Inside UpdateCallBack the
        /// parameter of the same name hides this field.
        /// </summary>
        private bool result = true;

        public MainWindow()
        {
            InitializeComponent();
            // Start-up work for the current Mode is deferred to MainWindow_Loaded.
            Loaded += MainWindow_Loaded;
            _notifyIcon = new NotifyIcon();
            _notifyIcon.Text = Title;
            // Relative pack URI into this assembly's resources. GetResourceStream returns null
            // when the resource is absent, and the tray icon then gets no custom icon.
            var ri = Application.GetResourceStream(new Uri("/JSON.GTA.Install;component/Update.ico", UriKind.Relative));
            if (ri != null)
            {
                _notifyIcon.Icon = new Icon(ri.Stream);
            }
            _notifyIcon.DoubleClick += _notifyIcon_DoubleClick;
            _notifyIcon.Visible = true;
            _notifyIcon.ContextMenu = new ContextMenu();
            _notifyIcon.ContextMenu.MenuItems.Add(RSInstall.ExitButton, Close_Click);

        }

        /// <summary>
        /// Sets isFinish first, so that OnClosing lets the close through instead of hiding the
        /// window to the tray.
        /// </summary>
        void Close_Click(object sender, System.EventArgs e)
        {
            isFinish = true;
            this.Close();
        }
        void _notifyIcon_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-clicking the tray icon toggles the window between hidden and shown.
            if (Visibility == Visibility.Visible)
            {
                this.Hide();
            }
            else
            {
                this.Show();
            }
        }
        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // ExecFolder is derived here. It is used for the plugin record, for file-copy targets
            // and for the error log.
            ExecFolder = Path.GetDirectoryName(ExecPath);
            if (Mode == AppMode.CheckUpdate)
            {
                SoftWareUpdate.NoUpdate += SoftWareUpdate_NoUpdate;
                SoftWareUpdate.RequireUpdate += SoftWareUpdate_RequireUpdate;
                SoftWareUpdate.CheckUpdate(ExecPath, UpdateFolder);
            }
            else if (Mode == AppMode.DownloadPackage)
            {
                // Resumes the downloads already held by DownloadManager, starting each one and
                // showing them all in one collection.
                DownloadCollection collection = new DownloadCollection();
                collection.Finish += collection_Finish;
                foreach (Downloader item in DownloadManager.Instance.Downloads)
                {
                    collection.Add(DownloadInfo.FromDownloader(item));
                    item.Start();
                }
                this.Content = collection;

                ShowBalloonTip(RSInstall.Update, RSInstall.ResumeDownload, ToolTipIcon.Info);
            }
            else
            {

                Mutex objMutex;
                bool requireUpdate;
                // initiallyOwned is true and the out value is createdNew, so requireUpdate is true
                // only when this call created the mutex, meaning no other handle named
                // JSON.GTA.View is open. The mutex is disposed straight after, so it serves only
                // as a probe.
                objMutex = new Mutex(true, "JSON.GTA.View", out requireUpdate);
                try
                {
                    // Another holder of the mutex exists, so installing is skipped. The window is
                    // marked finished, and OnClosed starts ExecPath with -Restart.
                    if (!requireUpdate)
                    {
                        Mode = AppMode.NoUpdate;
                        notifyMainWindow = true;
                        isFinish = true;
                        Close();
                    }
                    else
                    {
                        InitInstallPackages();
                    }
                }
                finally
                {
                    if (objMutex != null)
                    {
                        objMutex.Dispose();
                    }
                }
            }
        }

        void InitInstallPackages()
        {
            ShowBalloonTip(RSInstall.Update, RSInstall.BeginInstallPackages, ToolTipIcon.Info);
            // InstallState holds the progress and message shown as window content. It is
            // reinitialised for each install run.
            InstallState.Init();
            this.SetContent(InstallState.Instance);
            isFinish = false;
            InstallState.Instance.HasClose = false;
            if (ValidateUpdateFile())
            {
                // BaseStep events are static, so these handlers see every step executed by the
                // StepCollection.
                BaseStep.BeforeExcute += BaseStep_BeforeExcute;
                BaseStep.AfterExcute += BaseStep_AfterExcute;
                BaseStep.StepTitleChanged += item_StepTitleChanged;
                Func<bool> work = () => InstallPackages(); //操作，它的返回值类型必须与EndInvoke()方法返回值的类型是一样的  
                AsyncCallback callback = UpdateCallBack;
                // Delegate BeginInvoke runs InstallPackages on a thread-pool thread. The delegate
                // itself is passed as state so that UpdateCallBack can call EndInvoke on it.
                work.BeginInvoke(callback, work);
            }
            else
            {
                // Validation failed. With IsContinue the window simply closes; otherwise it stays
                // open with the failure message and HasClose set.
                if (IsContinue)
                {
                    isFinish = true;
                    Close();
                }
                else
                {
                    isFinish = true;
                    InstallState.Instance.HasClose = true;
                    InstallState.Instance.Message = RSInstall.ValidateUpdateFileFaile;
                }
            }
        }

        void SoftWareUpdate_RequireUpdate(object sender, RequireUpdateEventArgs e)
        {
            // An empty file list means there is nothing to download, and the mode becomes
            // NoUpdate.
            if (e.DownLoadFiles.Count > 0)
            {
                ShowBalloonTip(RSInstall.Update, RSInstall.HasUpdate, ToolTipIcon.Info);
                this.Mode = AppMode.DownloadPackage;
                DownloadCollection collection = new DownloadCollection();
                collection.Finish += collection_Finish;
                // For each reported file, an existing downloader with the same URL (compared
                // case-insensitively) is reused rather than queued twice. Otherwise a new one is
                // created, provided the remote path is not empty.
                for (int i = 0; i < e.DownLoadFiles.Count; i++)
                {
                    var hasItem = false;
                    foreach (Downloader item in DownloadManager.Instance.Downloads)
                    {
                        if (string.Compare(item.ResourceLocation.URL, e.DownLoadFiles[i].RemotePath, true) == 0)
                        {
                            hasItem = true;
                            collection.Add(DownloadInfo.FromDownloader(item));
                            break;
                        }
                    }
                    if (!hasItem && !string.IsNullOrEmpty(e.DownLoadFiles[i].RemotePath))
                    {
                        #region 加入下载队列

                        // Any leftover local file of the same name is deleted, so the new download
                        // starts from an empty target.
                        var fileName = Path.Combine(SoftWareUpdate.DownlaoadPath, e.DownLoadFiles[i].FileName);
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                        var downloader =
                        new Downloader(
                            ResourceLocation.FromURL(e.DownLoadFiles[i].RemotePath),
                            null,
                            fileName,
                            1);
                        // Package metadata travels with the download as extended properties.
                        // "order" is the file's index in the update list, so the third file gets
                        // "2".
                        downloader.ExtendedProperties["operation"] = e.DownLoadFiles[i].OwnCastItem.UpdateOperation.ToString();
                        downloader.ExtendedProperties["version"] = e.DownLoadFiles[i].OwnCastItem.Version;
                        downloader.ExtendedProperties["order"] = i.ToString();
                        downloader.ExtendedProperties["packageExcuteMode"] = e.DownLoadFiles[i].OwnCastItem.UpdateType.ToString();
                        // The downloader is added without being started. Every download in the
                        // collection, reused or new, is started together below.
                        DownloadManager.Instance.Add(downloader, false);// 加入任务列表没有启动  
                        collection.Add(DownloadInfo.FromDownloader(downloader));
                        #endregion
                    }
                }
                var pluginInstallManage = PluginInstallManage.Init(ExecFolder);
                // The plugin install record in ExecFolder is deleted before the downloads start.
                if (File.Exists(pluginInstallManage.recordFileName))
                {
                    File.Delete(pluginInstallManage.recordFileName);
                }
                for (int i = 0; i < collection.Count; i++)
                {
                    collection[i].Downloader.Start();
                }
                this.Content = collection;
            }
            else
            {
                this.Mode = AppMode.NoUpdate;
            }
        }

        /// <summary>
        /// Close goes through Dispatcher.Invoke, so it runs on the UI thread whatever thread raises
        /// Finish.
        /// </summary>
        void collection_Finish(object sender, EventArgs e)
        {
            Mutex objMutex;
            bool requireUpdate;
            // Same probe as in MainWindow_Loaded. Installing happens only when no other handle to
            // the mutex is open; otherwise the window finishes and requests a restart of ExecPath.
            objMutex = new Mutex(true, "JSON.GTA.View", out requireUpdate);
            try
            {
                if (!requireUpdate)
                {
                    isFinish = true;
                    notifyMainWindow = true;
                    this.Dispatcher.Invoke((Action)(() => { this.Close(); }));
                }
                else
                {
                    // Setting Mode switches the title and template before the install content is
                    // set.
                    Mode = AppMode.InstallPackage;
                    InitInstallPackages();
                }
            }
            finally
            {
                if (objMutex != null)
                {
                    objMutex.Dispose();
                }
            }
        }

        void SoftWareUpdate_NoUpdate(object sender, EventArgs e)
        {
            // Setting isFinish lets the window really close instead of hiding to the tray.
            this.Mode = AppMode.NoUpdate;
            isFinish = true;
        }

        void item_StepTitleChanged(object sender, StepTitleChangedEventArgs e)
        {
        }

        /// <summary>
        /// On the first call it loads the package list, failing if PackagesFile is absent, then
        /// checks each package's file in UpdateFolder. A missing server update package fails
        /// validation, and a missing install package is dropped from the list. An empty list also
        /// fails. Example: [server present, install missing, server present] removes the install
        /// package and returns true.
        /// </summary>
        private bool ValidateUpdateFile()
        {
            InstallState.Instance.Message = RSInstall.ValidateUpdateFile;
            if (ufs == null)
            {
                if (!File.Exists(PackagesFile))
                {
                    return false;
                }
                ufs = InstallManage.Instance.Packages;
            }
            if (ufs.Count > 0)
            {
                IList<InstallPackage> yesList = new List<InstallPackage>();
                for (int i = 0; i < ufs.Count; i++)
                {
                    if (ufs[i] != null)
                    {
                        var fileName = Path.Combine(UpdateFolder, ufs[i].FileName);
                        if (!File.Exists(fileName) && ufs[i].PackageType == PackageType.ServerUpdatePackage)
                        {
                            return false;
                        }
                        else if (!File.Exists(fileName) && ufs[i].PackageType == PackageType.InstallPackage)
                        {
                            yesList.Add(ufs[i]);
                        }
                    }
                }

                // Removal happens after the scan, so the indexed loop above is not disturbed.
                for (int i = 0; i < yesList.Count; i++)
                {
                    InstallManage.Instance.Packages.Remove(yesList[i]);
                }
                // ufs is refreshed from InstallManage after the removals.
                ufs = InstallManage.Instance.Packages;
            }
            else
            {
                return false;
            }
            InstallState.Instance.Message = RSInstall.ValidateUpdateFileTrue;
            return true;
        }
        /// <summary>
        /// When a step succeeds for anything other than an install package, that package leaves the
        /// pending list and its version overwrites DataLogFile.
        /// </summary>
        void BaseStep_AfterExcute(object sender, AfterExcuteEventArgs e)
        {
            var item = e.Own as InstallPackage;
            if (e.Result && item.PackageType != PackageType.InstallPackage)
            {
                InstallManage.Instance.Packages.Remove(e.Own as InstallPackage);
                File.WriteAllText(DataLogFile, item.Version);
            }
        }

        /// <summary>
        /// Before a step runs that reports CanFinish, a non-install package is removed from the
        /// pending list. Its version is recorded only when its execution mode equals the UpdateType
        /// M name.
        /// </summary>
        void BaseStep_BeforeExcute(object sender, BeforeExcuteEventArgs e)
        {
            var item = e.Own as InstallPackage;

            if (e.CanFinish && item.PackageType != PackageType.InstallPackage)
            {
                InstallManage.Instance.Packages.Remove(item);
                if (item.PackageExcuteMode == UpdateType.M.ToString())
                {
                    File.WriteAllText(DataLogFile, item.Version);
                }
            }
        }

        /// <summary>
        /// 执行安装包
        /// </summary>
        private bool InstallPackages()
        {
            // Probes again every second until this thread creates the JSON.GTA.View mutex, that
            // is, until no other handle to it is open. Each probe's mutex is disposed at once.
            bool isNew = false;
            while (!isNew)
            {
                using (Mutex m = new Mutex(true, "JSON.GTA.View", out isNew))
                {
                    Thread.Sleep(1000);
                }
            }
            if (ufs == null)
            {
                ufs = InstallManage.Instance.Packages;
            }
            StepCollection steps = new StepCollection(ExecPath);
            InstallState.Instance.Message = RSInstall.PackageAnylize;
            // Progress counts one unit per package analysed and one per step executed, so three
            // packages give a maximum of 6.
            InstallState.Instance.Maximum = ufs.Count * 2;
            foreach (InstallPackage item in ufs)
            {
                if (item != null)
                {
                    var extension = Path.GetExtension(item.FileName);
                    var fileName = Path.Combine(UpdateFolder, item.FileName);
                    InstallState.Instance.Message = string.Format(RSInstall.AnylizeFile, item.FileName);
                    // Operation holds an UpdateOperation name. K and P archives (.7z, .rar or
                    // .zip, compared case-insensitively) become extraction steps, and P ones are
                    // marked for external execution. The continue skips the finish message and the
                    // progress increment below for them.
                    if (item.Operation == UpdateOperation.K.ToString())
                    {
                        if (string.Compare(extension, ".7z", true) == 0
                            || string.Compare(extension, ".rar", true) == 0
                            || string.Compare(extension, ".zip", true) == 0)
                        {
                            var packageExtract = new PackageExtract(fileName);
                            packageExtract.StepTitle = item.FileName;
                            steps.Add(packageExtract, item);
                            continue;
                        }
                    }
                    else if (item.Operation == UpdateOperation.P.ToString())
                    {
                        if (string.Compare(extension, ".7z", true) == 0
                            || string.Compare(extension, ".rar", true) == 0
                            || string.Compare(extension, ".zip", true) == 0)
                        {
                            var packageExtract = new PackageExtract(fileName);
                            packageExtract.StepTitle = item.FileName;
                            packageExtract.IsExternalExecute = true;
                            steps.Add(packageExtract, item);
                            continue;
                        }
                    }

                    // A K or P package with any other extension falls through to here. It matches
                    // none of Q, R, S or T and so ends in the file-copy branch.
                    if (item.Operation == UpdateOperation.Q.ToString())
                    {
                        var exeExcute = new ExeExcute(fileName);
                        exeExcute.StepTitle = item.FileName;
                        steps.Add(exeExcute, item);
                    }
                    else if (item.Operation == UpdateOperation.R.ToString())
                    {
                        var exeExcute = new ExeExcute(fileName);
                        exeExcute.IsExternalExecute = true;
                        exeExcute.AppPath = InstallExePath;
                        exeExcute.StepTitle = item.FileName;
                        steps.Add(exeExcute, item);
                    }
                    else if (item.Operation == UpdateOperation.S.ToString())
                    {
                        // S extracts directly into the GAC_MSIL folder under the Windows directory
                        // read from the systemroot variable.
                        string windowsDir = Environment.GetEnvironmentVariable("systemroot");
                        string assemblyFile = Path.Combine(windowsDir, @"Microsoft.NET\assembly\GAC_MSIL");
                        var packageExtract = new PackageExtract(fileName);
                        packageExtract.ExtractDir = assemblyFile;
                        packageExtract.StepTitle = item.FileName;
                        packageExtract.IsExternalExecute = false;
                        steps.Add(packageExtract, item);
                    }
                    else if (item.Operation == UpdateOperation.T.ToString())
                    {
                        var exeExcute = new OpenExcute(fileName);
                        exeExcute.AppPath = InstallExePath;
                        exeExcute.StepTitle = item.FileName;
                        steps.Add(exeExcute, item);
                    }
                    else
                    {
                        // Any other operation copies the downloaded file into ExecFolder under the
                        // same name.
                        var toFile = Path.Combine(ExecFolder, item.FileName);
                        var fileCopy = new FileCopy(fileName, toFile);
                        fileCopy.StepTitle = item.FileName;
                        steps.Add(fileCopy, item);
                    }
                    InstallState.Instance.Message = string.Format(RSInstall.AnylizeFileFinish, item.FileName);
                    InstallState.Instance.Value += 1;
                }
            }
            InstallState.Instance.Message = RSInstall.BeginInstallPackages;
            // Steps run in the order they were added, which follows ufs. The first failing step
            // stops the run and sets result false, and later steps are not executed.
            foreach (IStep step in steps)
            {
                if (!step.Excute())
                {
                    InstallState.Instance.Message = RSInstall.Fail + step.Message;
                    result = false;
                    break;
                }
                InstallState.Instance.Message = RSInstall.Success + step.StepTitle;
                InstallState.Instance.Value += 1;
            }
            if (result)
            {
                InstallState.Instance.Message = string.Format(RSInstall.FinishPackages, RSInstall.Success);
            }
            else
            {
                InstallState.Instance.Message = string.Format(RSInstall.FinishPackages, RSInstall.Fail);
            }
            return result;
        }

        /// <summary>
        /// Runs on the thread-pool thread when InstallPackages ends. isFinish is set first, so any
        /// later close is not turned into a hide. EndInvoke returns InstallPackages' result or
        /// rethrows what it threw; here result is the IAsyncResult parameter, not the field.
        /// </summary>
        private void UpdateCallBack(IAsyncResult result)
        {
            isFinish = true;
            var work = result.AsyncState as Func<bool>;
            try
            {
                var b = work.EndInvoke(result);
                if (b)
                {
                    this.Dispatcher.Invoke((Action)(() => { this.Close(); }));
                }
                else
                {
                    // On failure the window stays open, and HasClose is set for the install view.
                    InstallState.Instance.HasClose = true;
                }
            }
            catch (Exception ex)
            {
                // The exception's message chain is appended to UpdateInstall.log in ExecFolder,
                // then the exception is rethrown.
                File.AppendAllText(Path.Combine(ExecFolder, "UpdateInstall.log"), HandErrorMessage(ex, null));
                throw;
            }
        }

        /// <summary>
        /// Appends, recursively, the message of the exception and then of each inner exception,
        /// outermost first, each followed by a newline; empty messages are skipped. Example: "A"
        /// wrapping "B" gives "A", newline, "B", newline.
        /// </summary>
        private string HandErrorMessage(Exception ex, StringBuilder sb)
        {
            if (sb == null)
            {
                sb = new StringBuilder();
            }
            if (ex != null)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    sb.Append(ex.Message);
                    sb.Append(Environment.NewLine);
                }
                if (ex.InnerException != null)
                {
                    HandErrorMessage(ex.InnerException, sb);
                }
            }
            return sb.ToString();
        }

        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // Disposing the NotifyIcon removes the tray icon, which can otherwise linger after
                // the process exits.
                if (_notifyIcon != null)
                {
                    _notifyIcon.Dispose();
                }
            }
            catch
            {
            }
            // After an install run, ExecPath is started again, with the arguments "Update false"
            // when a step failed.
            if (this.Mode == AppMode.InstallPackage)
            {
                try
                {
                    Process process = new Process();
                    process.StartInfo.FileName = ExecPath;
                    if (!result)
                    {
                        process.StartInfo.Arguments = "Update false";
                    }
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    process.Start();
                }
                catch
                {
                }
            }
            else if (notifyMainWindow)
            {
                // notifyMainWindow is set when the mutex probe found another holder. ExecPath is
                // then started with -Restart followed by a message.
                try
                {
                    Process process = new Process();
                    process.StartInfo.FileName = ExecPath;
                    process.StartInfo.Arguments = "-Restart " + RSInstall.DownloadedAndRestartInstall;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    process.Start();
                }
                catch
                {
                }
            }
            try
            {
                // Ends the process with its current exit code, so background work does not outlive
                // the window. Failures while launching or exiting are swallowed.
                Environment.Exit(Environment.ExitCode);
            }
            catch
            {
            }
        }

        /// <summary>
        /// These path properties are stored on UpdateHandler rather than in the window, so reads
        /// and writes go through its values.
        /// </summary>
        public string UpdateFolder { get { return UpdateHandler.UpdateFolder; } set { UpdateHandler.UpdateFolder = value; } }

        public string ExecPath { get { return UpdateHandler.ExecPath; } set { UpdateHandler.ExecPath = value; } }

        public string ExecFolder { get { return UpdateHandler.ExecFolder; } set { UpdateHandler.ExecFolder = value; } }

        /// <summary>
        /// When validation fails, true closes the window instead of showing the failure message.
        /// </summary>
        public bool IsContinue { get; set; }

        /// <summary>
        /// This file is overwritten with the version of each finished non-install package.
        /// </summary>
        public string DataLogFile { get; set; }

        public string InstallExePath { get; set; }

        /// <summary>
        /// The file must exist before InstallManage's package list is used.
        /// </summary>
        public string PackagesFile { get; set; }

        #region 变量
        private NotifyIcon _notifyIcon;
        /// <summary>
        /// While false, OnClosing cancels any close and hides the window to the tray instead.
        /// </summary>
        private bool isFinish;
        /// <summary>
        /// When true, OnClosed starts ExecPath with -Restart.
        /// </summary>
        private bool notifyMainWindow;
        /// <summary>
        /// Package list cached by ValidateUpdateFile and reused by InstallPackages.
        /// </summary>
        private InstallPackageCollection ufs;
        private AppMode _mode;
        #endregion

        #region 变量


        #region 事件
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Goes through OnClosing, so it only hides the window until isFinish is set.
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // An unfinished window is hidden with a balloon tip saying it keeps running in the
            // background.
            e.Cancel = !isFinish;
            if (e.Cancel)
            {
                ShowBalloonTip(RSInstall.Update, RSInstall.BackgroundRuning, ToolTipIcon.Info);
                this.Hide();
            }
            base.OnClosing(e);
        }

        #endregion
        private void detalis_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txt = sender as TextBox;
            // Keeps the newest text of the details box in view as it grows.
            txt.ScrollToEnd();
        }
        #endregion

        #region 工作模式/指令集/运行状态/公共参数

        public AppMode Mode
        {
            get { return _mode; }
            // Calls OnModeChanged on every assignment, even when the value is unchanged.
            set { _mode = value; OnModeChanged(value); }
        }

        /// <summary>
        /// Dispatches itself synchronously to the UI thread when called from another thread. The
        /// template key is the enum name plus "DataTemplate", so InstallPackage looks up
        /// "InstallPackageDataTemplate"; FindResource throws if no such resource exists.
        /// </summary>
        private void OnModeChanged(AppMode newValue)
        {
            if (this.CheckAccess())
            {
                switch (newValue)
                {
                    case AppMode.CheckUpdate:
                        Title = RSInstall.CheckUpdateWindowTitle;
                        break;
                    case AppMode.NoUpdate:
                        Title = RSInstall.NoUpdateWindowTitle;
                        break;
                    case AppMode.InstallPackage:
                        Title = RSInstall.InstallPackageWindowTitle;
                        break;
                    case AppMode.DownloadPackage:
                        Title = RSInstall.DownloadPackageWindowTitle;
                        break;
                    default:
                        break;
                }
                this.ContentTemplate = this.FindResource(newValue + "DataTemplate") as DataTemplate;
            }
            else
            {
                this.Dispatcher.Invoke(new Action<AppMode>(OnModeChanged), new object[] { newValue });
            }
        }

        /// <summary>
        /// Same marshalling pattern as OnModeChanged, so worker threads can replace the window
        /// content.
        /// </summary>
        public void SetContent(object value)
        {
            if (this.CheckAccess())
            {
                this.Content = value;
            }
            else
            {
                this.Dispatcher.Invoke(new Action<object>(SetContent), new object[] { value });
            }
        }

        /// <summary>
        /// 显示系统托盘气泡消息
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public void ShowBalloonTip(string title, string message, ToolTipIcon icon)
        {
            // The timeout passed is 1000 milliseconds.
            _notifyIcon.ShowBalloonTip(1000, title, message, icon);
        }

        public bool ReturnMainExe { get; set; }
        #endregion
    }
}
