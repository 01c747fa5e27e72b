// Stand-in for MyDownloader.Core (not served here): downloads one address to a local file on a
// worker thread, in one piece, reporting progress; the manager keeps the list of downloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace MyDownloader.Core
{
    public enum DownloaderState
    {
        NeedToPrepare,
        Preparing,
        Prepared,
        Working,
        Pausing,
        Paused,
        Ended,
        EndedWithError,
    }

    public class ResourceLocation
    {
        public string URL { get; set; }

        public static ResourceLocation FromURL(string url)
        {
            return new ResourceLocation { URL = url };
        }

        public override string ToString()
        {
            return URL;
        }
    }

    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(double progress)
        {
            Progress = progress;
        }

        /// <summary>Percent done, 0 to 100.</summary>
        public double Progress { get; private set; }
    }

    public class Downloader
    {
        private volatile bool _pause;

        /// <summary>Mirrors and segments are accepted; the file comes from the one address, in one piece.</summary>
        public Downloader(ResourceLocation rl, ResourceLocation[] mirrors, string localFile, int segmentCount)
        {
            ResourceLocation = rl;
            LocalFile = localFile;
            ExtendedProperties = new Dictionary<string, object>();
            State = DownloaderState.Prepared;
        }

        public ResourceLocation ResourceLocation { get; private set; }

        public string LocalFile { get; private set; }

        public Dictionary<string, object> ExtendedProperties { get; private set; }

        public DownloaderState State { get; private set; }

        public double Progress { get; private set; }

        public Exception LastError { get; private set; }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler DownloadFinished;

        public bool IsWorking()
        {
            return State == DownloaderState.Working || State == DownloaderState.Preparing;
        }

        public void Start()
        {
            if (IsWorking())
            {
                return;
            }
            _pause = false;
            State = DownloaderState.Working;
            new Thread(Download) { IsBackground = true }.Start();
        }

        public void Pause()
        {
            if (IsWorking())
            {
                State = DownloaderState.Pausing;
                _pause = true;
            }
        }

        /// <summary>A paused download starts over; an error ends it with LastError set.</summary>
        private void Download()
        {
            try
            {
                var request = WebRequest.Create(ResourceLocation.URL);
                using (var response = request.GetResponse())
                using (var input = response.GetResponseStream())
                {
                    var dir = Path.GetDirectoryName(Path.GetFullPath(LocalFile));
                    Directory.CreateDirectory(dir);
                    long length = response.ContentLength;
                    long done = 0;
                    using (var output = File.Create(LocalFile))
                    {
                        var buffer = new byte[81920];
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (_pause)
                            {
                                State = DownloaderState.Paused;
                                return;
                            }
                            output.Write(buffer, 0, read);
                            done += read;
                            if (length > 0)
                            {
                                SetProgress(done * 100.0 / length);
                            }
                        }
                    }
                }
                SetProgress(100);
                State = DownloaderState.Ended;
            }
            catch (Exception ex)
            {
                LastError = ex;
                State = DownloaderState.EndedWithError;
            }
            var finished = DownloadFinished;
            if (finished != null)
            {
                finished(this, EventArgs.Empty);
            }
        }

        private void SetProgress(double progress)
        {
            Progress = progress;
            var handler = ProgressChanged;
            if (handler != null)
            {
                handler(this, new ProgressChangedEventArgs(progress));
            }
        }
    }

    public class DownloadManager
    {
        private static readonly DownloadManager _instance = new DownloadManager();
        private readonly List<Downloader> _downloads = new List<Downloader>();

        public static DownloadManager Instance
        {
            get { return _instance; }
        }

        /// <summary>A copy, so downloads may be removed while it is walked.</summary>
        public Downloader[] Downloads
        {
            get
            {
                lock (_downloads)
                {
                    return _downloads.ToArray();
                }
            }
        }

        public void Add(Downloader downloader, bool autoStart)
        {
            lock (_downloads)
            {
                _downloads.Add(downloader);
            }
            if (autoStart)
            {
                downloader.Start();
            }
        }

        public void RemoveDownload(Downloader downloader)
        {
            downloader.Pause();
            lock (_downloads)
            {
                _downloads.Remove(downloader);
            }
        }
    }
}
