/*
 * Wraps a downloader for data binding, turning its progress and completion events into
 * property-change notifications and a status message. The constructor reads the "shouldRestart"
 * extended property to set ContinueUse and the first message, sets the starting Progress and
 * State, and then subscribes to the downloader's events. Progress events keep State at
 * Downloading. The finish event moves State to Downloaded and, when ContinueUse is false, raises
 * RequireInstall. The State setter picks Message from the combination of state and ContinueUse.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using JSON.GTA.Entity;
using MyDownloader.Core;

namespace JSON.GTA.Plugins
{
    /// <summary>
    /// Instances are created only through FromDownloader, since the constructor is private.
    /// </summary>
    public class PluginDownloadInfo : INotifyPropertyChanged
    {
        private PluginDownloadInfo(Downloader downloader)
        {
            Downloader = downloader;
            // When the key is absent, ShouldRestart and ContinueUse stay false and Message stays
            // null until a state change sets it.
            if (downloader.ExtendedProperties.ContainsKey("shouldRestart"))
            {
                ShouldRestart = Convert.ToBoolean(downloader.ExtendedProperties["shouldRestart"]);
                // A true value marks an update package and a false value an install package, and
                // this choice later steers both the messages chosen in State and whether
                // RequireInstall fires.
                if (ShouldRestart)
                {
                    Message = RSPlugins.DownloadUpdate;
                    ContinueUse = true;
                }
                else
                {
                    Message = RSPlugins.DownloadAndInstall;
                    ContinueUse = false;
                }
            }
            Progress = downloader.Progress;
            // At 100 or more, assigning through the property also sets the matching Downloaded
            // message, while the else branch writes the backing field, so no notification or
            // message comes from it.
            if (Progress >= 100)
            {
                State = PluginState.Downloaded;
            }
            else
            {
                state = PluginState.Downloading;
            }
            //下载进度改变事件
            downloader.ProgressChanged += new EventHandler<MyDownloader.Core.ProgressChangedEventArgs>(downloader_ProgressChanged);
            downloader.DownloadFinished += new EventHandler(downloader_DownloadFinished);
        }

        /// <summary>
        /// State is set before RequireInstall is raised, so listeners already see the Downloaded
        /// state and its message.
        /// </summary>
        private void downloader_DownloadFinished(object sender, EventArgs e)
        {
            State = PluginState.Downloaded;
            OnRequireInstall();
        }

        public event EventHandler RequireInstall;

        /// <summary>
        /// Only install packages (ContinueUse false) ask for installation, and the sender passed is
        /// the Downloader rather than this object.
        /// </summary>
        private void OnRequireInstall()
        {
            if (!ContinueUse)
            {
                EventHandler handler = RequireInstall;
                if (handler != null) handler(Downloader, EventArgs.Empty);
            }
        }

        public static PluginDownloadInfo FromDownloader(Downloader downloader)
        {
            return new PluginDownloadInfo(downloader);
        }

        /// <summary>
        /// Because the State setter ignores unchanged values, only the first progress event changes
        /// the state and message; later ones raise only the Progress notification.
        /// </summary>
        private void downloader_ProgressChanged(object sender, MyDownloader.Core.ProgressChangedEventArgs e)
        {
            Progress = e.Progress;
            State = PluginState.Downloading;
        }
        #region 属性

        /// <summary>
        /// 状态信息
        /// </summary>
        public string Message
        {
            get => message;
            set
            {
                message = value;
                this.OnPropertyChanged("Message");
            }
        }

        public bool ContinueUse
        {
            get => continueUse;
            set
            {
                continueUse = value;
                this.OnPropertyChanged("ContinueUse");
            }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public PluginState State
        {
            get => state;

            set
            {
                // For example, moving to Installing with ContinueUse true gives
                // InstallingUpdatePackage, and any unmatched state such as Downloading clears
                // Message to empty.
                if (state != value)
                {
                    state = value;
                    this.OnPropertyChanged("State");
                    if (state == PluginState.Downloaded && ContinueUse)
                    {
                        Message = RSPlugins.DownloadedUpdatePackage;
                    }
                    else if (state == PluginState.Downloaded && !ContinueUse)
                    {
                        Message = RSPlugins.DownloadedInstallPackage;
                    }
                    else if(state == PluginState.Installing && ContinueUse)
                    {
                        Message = RSPlugins.InstallingUpdatePackage;
                    }
                    else if (state == PluginState.Installing && !ContinueUse)
                    {
                        Message = RSPlugins.InstallingPackage;
                    }
                    else if (state == PluginState.InstallFail)
                    {
                        Message = RSPlugins.InstallFail;
                    }
                    else
                    {
                        Message = string.Empty;
                    }
                }


            }
        }

        /// <summary>
        /// 进度
        /// </summary>
        public double Progress
        {
            get => progress;

            // The notification is raised on every assignment, even when the value is unchanged.
            set
            {
                progress = value;
                this.OnPropertyChanged("Progress");
            }
        }

        public Downloader Downloader { get; set; }



        #endregion

        #region PropertyChanged

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region 属性相关字段

        /// <summary>
        /// This field is set only in the constructor, and ContinueUse is derived from it there.
        /// </summary>
        private bool ShouldRestart;

        private string message;

        private bool continueUse;

        private PluginState state;

        private double progress;

        #endregion
    }
}
