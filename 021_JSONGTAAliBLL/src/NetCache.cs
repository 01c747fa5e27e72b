/*
 * Keeps a process-wide image download pool and a local picture cache. NetCacheTasksPool.Add counts
 * a task, raises TaskAdded and queues Run on the thread pool. Run resolves the URL to a cached
 * file through Find, uncounts the task and raises TaskFinished with any error. Find writes into
 * the directory that GlobalConfig creates on each access.
 */
using System;
using System.IO;
using System.Threading;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 商品图片的本机缓存：替换 SKU 属性图时把要用的图片下载到 GlobalConfig.ProductPictureCachePath
    /// </summary>
    public class NetCache
    {
        private static readonly NetCache _instance = new NetCache();

        private readonly NetCacheTasksPool _tasksPool = new NetCacheTasksPool();

        public static NetCache Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 下载任务
        /// </summary>
        public NetCacheTasksPool TasksPool
        {
            get { return _tasksPool; }
        }
    }

    /// <summary>
    /// 图片下载任务：每张图片一个后台任务；NowFindTaskCount 为还在下载的张数
    /// </summary>
    public class NetCacheTasksPool
    {
        private int _nowFindTaskCount;

        /// <summary>
        /// 加入了一张要下载的图片（在加入的线程上发出）
        /// </summary>
        public event EventHandler<NetCacheTaskEventArgs> TaskAdded;

        /// <summary>
        /// 一张图片下载完（Error 为空）或失败（在下载的线程上发出，此时 NowFindTaskCount 已不含它）
        /// </summary>
        public event EventHandler<NetCacheTaskEventArgs> TaskFinished;

        public int NowFindTaskCount
        {
            get { return Volatile.Read(ref _nowFindTaskCount); }
        }

        /// <summary>
        /// 在后台把图片（InitialImagesUrl）下载到缓存，完成后 LocalFilePath 为缓存的文件
        /// </summary>
        public void Add(ImagesData data)
        {
            // The count is raised before TaskAdded fires, so handlers already see the new task.
            Interlocked.Increment(ref _nowFindTaskCount);
            TaskAdded?.Invoke(this, new NetCacheTaskEventArgs(data, null));
            ThreadPool.QueueUserWorkItem(state => Run(data));
        }

        private void Run(ImagesData data)
        {
            Exception error = null;
            try
            {
                // Any exception from the download or the write is caught and passed to
                // TaskFinished as Error instead of escaping on the pool thread; LocalFilePath then
                // keeps its previous value.
                data.LocalFilePath = Find(data.InitialImagesUrl);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                // The decrement runs before TaskFinished, so the count already excludes this task
                // when handlers run.
                Interlocked.Decrement(ref _nowFindTaskCount);
            }
            TaskFinished?.Invoke(this, new NetCacheTaskEventArgs(data, error));
        }

        /// <summary>
        /// 图片在缓存中的文件（缓存目录下以地址的文件名命名）；不在缓存中时先下载
        /// </summary>
        public static string Find(string url)
        {
            // The query string is cut off and only the last path segment is kept, so a URL ending
            // in pic/123.jpg?w=2 maps to 123.jpg; URLs with the same file name share one cache
            // entry.
            string file = Path.Combine(GlobalConfig.ProductPictureCachePath, Path.GetFileName(url.Split('?')[0]));
            // An existing file is reused without checking its contents; otherwise the image is
            // downloaded and written whole.
            if (!File.Exists(file))
                File.WriteAllBytes(file, ImageUtility.DownloadImage(url));
            return file;
        }
    }

    public class NetCacheTaskEventArgs : EventArgs
    {
        public NetCacheTaskEventArgs(ImagesData data, Exception error)
        {
            Data = data;
            Error = error;
        }

        public ImagesData Data { get; private set; }

        public Exception Error { get; private set; }
    }

    /// <summary>
    /// 产品业务的本机目录
    /// </summary>
    public static class GlobalConfig
    {
        /// <summary>
        /// 商品图片缓存目录（Data\ProductPictures）
        /// </summary>
        public static string ProductPictureCachePath
        {
            // CreateDirectory returns the directory even when it already exists, so each read
            // yields the path and makes sure the folder exists before Find writes to it.
            get { return Directory.CreateDirectory(Path.Combine(AppContext.ExecPath, "Data", "ProductPictures")).FullName; }
        }
    }
}
