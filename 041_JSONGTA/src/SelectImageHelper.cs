/*
 * Shows either a Windows open-file dialog or the SelectLocalOrNetworkImage window, owned by the
 * application's active window, and turns what the user picks into Uri values. Each method returns
 * success as a bool and passes the picks through an out parameter that is null on cancel or
 * failure. The single-item methods call the multi-item ones and take the first result, so
 * filtering and parsing happen only in SelectLocalFiles and SelectOnlineImages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using Microsoft.Win32;

namespace JSON.GTA
{
    /// <summary>
    /// 选择图片：本地图片用文件对话框，网络图片在 SelectLocalOrNetworkImage 中每行填一个地址
    /// </summary>
    public static partial class SelectImageHelper
    {
        private const string ImageFilter = "图像文件(*.jpg;*.jpeg;*.gif;*.png;*.bmp)|*.jpg;*.jpeg;*.gif;*.png;*.bmp";

        /// <summary>
        /// 选择本地图片
        /// </summary>
        /// <param name="images">所选文件</param>
        /// <param name="isMulti">可多选</param>
        /// <param name="isCanOrigin">可用原图（本地文件即原图）</param>
        /// <param name="isCanRepeat">可重复选同一文件；为假时去掉重复的</param>
        public static bool SelectLocalImages(out IEnumerable<Uri> images, bool isMulti = true, bool isCanOrigin = true, bool isCanRepeat = true)
        {
            images = SelectLocalFiles(ImageFilter, isMulti);
            if (!isCanRepeat && images != null)
            {
                // Distinct compares the Uris, so the same file picked twice collapses to one;
                // ToArray keeps the result from being re-evaluated on each enumeration.
                images = images.Distinct().ToArray();
            }
            return images != null;
        }

        /// <summary>
        /// 选择一张本地图片
        /// </summary>
        public static bool SelectLocalImage(out Uri image, bool isCanOrigin = true)
        {
            // Multiselect is off, so the array holds at most one file; a cancelled dialog returns
            // null, which ?. turns into a null image.
            image = SelectLocalFiles(ImageFilter, false)?.FirstOrDefault();
            return image != null;
        }

        /// <summary>
        /// 选择一个本地图片文件
        /// </summary>
        public static bool SelectLocalImageFile(out Uri image)
        {
            return SelectLocalImage(out image);
        }

        /// <summary>
        /// 选择一个本地文件
        /// </summary>
        public static bool SelectLocalFile(out Uri file)
        {
            file = SelectLocalFiles("所有文件(*.*)|*.*", false)?.FirstOrDefault();
            return file != null;
        }

        /// <summary>
        /// 输入网络图片地址（每行一个；也可加入本地图片）
        /// </summary>
        public static bool SelectOnlineImages(out IEnumerable<Uri> images, bool isMulti = true)
        {
            images = null;
            var window = new SelectLocalOrNetworkImage();
            window.Owner = ApplicationExpand.GetActiveWindow(Application.Current);
            if (window.ShowDialog() != true)
            {
                return false;
            }
            Uri uri;
            // Each line is trimmed and kept only if it parses as an absolute Uri, so blank lines
            // and relative text such as "abc" drop out, while a Windows path like C:\a.png becomes
            // a file Uri.
            var uris = window.Value.Select(s => Uri.TryCreate(s.Trim(), UriKind.Absolute, out uri) ? uri : null).Where(u => u != null).ToArray();
            // Confirming with no parsable line counts as a failure and leaves images null.
            if (uris.Length == 0)
            {
                return false;
            }
            images = isMulti ? uris : uris.Take(1).ToArray();
            return true;
        }

        /// <summary>
        /// 输入一张网络图片的地址
        /// </summary>
        public static bool SelectOnlineImage(out Uri image, bool isCanOrigin = true)
        {
            IEnumerable<Uri> images;
            // SelectOnlineImages returns true only with at least one Uri, so First cannot throw
            // here.
            image = SelectOnlineImages(out images, false) ? images.First() : null;
            return image != null;
        }

        private static Uri[] SelectLocalFiles(string filter, bool isMulti)
        {
            var dialog = new OpenFileDialog
            {
                Filter = filter,
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect = isMulti
            };
            if (dialog.ShowDialog(ApplicationExpand.GetActiveWindow(Application.Current)) == true)
            {
                // Each returned full path becomes an absolute file Uri; a null return below means
                // the user cancelled.
                return dialog.FileNames.Select(f => new Uri(f)).ToArray();
            }
            return null;
        }
    }
}
