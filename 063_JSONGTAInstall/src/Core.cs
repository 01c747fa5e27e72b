namespace JSON.GTA.Install
{
    using System.Collections.Generic;
    using MyDownloader.Core;

    /// <summary>
    /// 下载状态
    /// </summary>
    public enum DownloadState
    {
        /// <summary>   The queue. </summary>
        Queue,

        /// <summary>   The stop. </summary>
        Stop,

        /// <summary>   The downloading. </summary>
        Downloading,

        /// <summary>   The downloaded. </summary>
        Downloaded
    }

    public enum AppMode : int
    {
        CheckUpdate,
        NoUpdate,
        InstallPackage,
        DownloadPackage
    }
}

namespace JSON.GTA.Utilities
{
    public enum FileType
    {
        /// <summary>
        /// 未知
        /// </summary>
        None,

        /// <summary>
        /// JPEG (jpg)，文件头：FFD8FF
        /// </summary>
        JPG = 255216,

        /// <summary>
        /// GIF (gif)，文件头：47494638
        /// </summary>
        GIF = 7173,

        /// <summary>
        /// PNG (png)，文件头：89504E47
        /// </summary>
        PNG = 13780,


        /// <summary>
        ///  (swf)，文件头：5745-46FF
        /// </summary>
        SWF = 6787,

        /// <summary>
        /// rar (rar)，文件头：5261-7221 18
        /// </summary>
        RAR = 8297,

        /// <summary>
        /// zip (zip)，文件头：504B0304
        /// </summary>
        ZIP = 8075,

        /// <summary>
        /// 7z (7z)，文件头：377A BCAF 271C
        /// </summary>
        _7Z = 55122,

        /// <summary>
        /// 2003版本(xls)，文件头：
        /// </summary>
        XLS = 208207,

        XLSX = 8075,

        /// <summary>
        /// Windows Bitmap(bmp)
        /// </summary>
        bmp = 6677,
    }
}
