/*
 * Wraps a Downloader so a UI can bind to its progress and state, raising PropertyChanged as these
 * change. Instances are made through FromDownloader; the constructor copies the current progress
 * and subscribes to the downloader's progress and finished events. When the downloader finishes,
 * the wrapper marks itself Downloaded, removes the downloader from the DownloadManager singleton
 * and raises its own Downloaded event.
 */
using System;
using System.ComponentModel;
using MyDownloader.Core;

namespace JSON.GTA.Install {
    public class DownloadInfo : INotifyPropertyChanged {
        private DownloadState state;
        private double progress;
        
        private DownloadInfo(Downloader downloader) {
            this.Downloader = downloader;
            this.Progress = downloader.Progress;
            downloader.ProgressChanged += this.downloader_ProgressChanged;
            downloader.DownloadFinished += this.downloader_DownloadFinished;

            // A downloader already at 100 or more is marked Downloaded at once; otherwise State
            // keeps its default until an event arrives.
            if (this.Progress >= 100) {
                this.State = DownloadState.Downloaded;
            }
        }
        void downloader_DownloadFinished(object sender, EventArgs e) {
            this.State = DownloadState.Downloaded;
            DownloadManager.Instance.RemoveDownload(this.Downloader);

            // Downloaded is raised only if State still reads Downloaded after the downloader has
            // been removed from the manager.
            if (state == DownloadState.Downloaded)
                OnDownloaded();
        }

        public static DownloadInfo FromDownloader(Downloader downloader) {
            return new DownloadInfo(downloader);
        }

        #region Downloaded Event
        public event EventHandler Downloaded;
        private void OnDownloaded() {
            if (Downloaded != null) {
                Downloaded(this, EventArgs.Empty);
            }
        }
        #endregion

        private void downloader_ProgressChanged(object sender, MyDownloader.Core.ProgressChangedEventArgs e) {
            this.Progress = e.Progress;
            // Progress of 100 or more leaves State as it was, so Downloaded is set only by the
            // finished handler or the constructor check.
            if (e.Progress < 100)
                this.State = DownloadState.Downloading;
        }

        public string Url {
            get {
                return this.Downloader.ResourceLocation.ToString();
            }
        }

        public DownloadState State {
            get {
                return this.state;
            }
            set {
                // Unlike Progress, State raises PropertyChanged only when the value actually
                // differs.
                if (this.state != value) {
                    this.state = value;
                    this.OnPropertyChanged("State");
                }
            }
        }

        public double Progress {
            get {
                return this.progress;
            }
            set {
                // Every set raises PropertyChanged, even when the value is unchanged.
                this.progress = value;
                this.OnPropertyChanged("Progress");
            }
        }

        public Downloader Downloader {
            get;
            set;
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName) {                        
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
