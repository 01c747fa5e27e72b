/*
 * Tracks one image request through download, size detection and thumbnail creation, and reports
 * the outcome once through a callback. The constructor derives the cached image path, a sibling
 * .ini path that stores the measured size, and a thumbnail path from the URI and thumbnail value.
 * OnLoad runs the steps in order, because the format is needed to decode the image and the size is
 * needed to scale it. Any exception becomes a Failed status with its message. Other items can be
 * queued in RelatedItems, and OnRelatedItemsCallback copies this item's result to them and fires
 * each one's callback.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace JSON.GTA.Controls.Utilities
{
    /// <summary>
    /// An item stays Pending until OnLoad or OnRelatedItemsCallback settles it as Completed or
    /// Failed.
    /// </summary>
    public enum ImageStatus : byte
    {
        Pending = 0,
        Completed,
        Failed

    }
    public class ImageLoaderItem
    {
        public string UriString { get; }
        public string ImageFile { get; }
        public string ConfigFile { get; }
        public int ExecTimes { get; }
        public ImageFormat Format { get; private set; }
        public Size ImageSize { get; private set; } = Size.Empty;
        public int Width { get { return ImageSize.Width; } }
        public int Height { get { return ImageSize.Height; } }
        public string ThumbnailImage { get; }
        public int ThumbnailValue { get; }
        public Size ThumbnnailSize { get; private set; }
        public long Version { get; }
        /// <summary>
        /// A ConcurrentBag lets other threads add items while this one loads; the foreach in
        /// OnRelatedItemsCallback walks a snapshot, so items added during that loop are not
        /// notified.
        /// </summary>
        public ConcurrentBag<ImageLoaderItem> RelatedItems { get; } = new ConcurrentBag<ImageLoaderItem>();
        public ImageStatus Status { get; private set; }
        public string ErrorMsg { get; private set; }
        /// <summary>
        /// May be null, in which case OnCallback does nothing.
        /// </summary>
        private readonly Action<ImageLoaderItem> _callback;
        public ImageLoaderItem(string uriString, int thumbnailValue, int execTimes, Action<ImageLoaderItem> callback)
        {
            UriString = uriString;
            ExecTimes = execTimes;
            _callback = callback;
            Status = ImageStatus.Pending;
            ImageFile = ImageLoader.GetTempFile(uriString);
            ConfigFile = Path.ChangeExtension(ImageFile, ".ini");
            // A positive value gives a separate thumbnail path, e.g. ImageFile "x.img" with 200
            // gives "x.img_200". Zero or less points ThumbnailImage at ImageFile itself, so
            // Thumbnail() finds it already present and never scales or divides by zero.
            if (thumbnailValue > 0)
            {
                ThumbnailValue = thumbnailValue;
                ThumbnailImage = string.Join("_", ImageFile, ThumbnailValue);
            }
            else
            {
                ThumbnailValue = 0;
                ThumbnailImage = ImageFile;
            }
        }

        public void OnLoad()
        {
            try
            {
                //0.检查是否是链接。如果不是直接退出
                if (ImageLoader.TryCreateUri(UriString, out var uri))
                {
                    // On a retry the cached files are removed so TryDownloadFile does not
                    // short-circuit on a file left by a failed attempt.
                    if (ExecTimes > 1)
                    {
                        FileExt.Delete(ImageFile, 3);
                        FileExt.Delete(ThumbnailImage, 3);
                    }
                    //1. 下载图片到临时目录
                    if (TryDownloadFile(uri))
                    {
                        //2. 识别图片文件格式
                        Format = ImageLoader.GetImageFormat(ImageFile);
                        //3. 获取图片属性
                        ImageSize = GetIamgeSize();
                        //4. 图片压缩（如果有需要）
                        Thumbnail();
                        // Reached only if every step above succeeded; any throw skips straight to
                        // the catch.
                        Status = ImageStatus.Completed;
                    }
                    else
                    {
                        // TryDownloadFile never returns false, so in practice failures arrive here
                        // as its own exceptions, not through this branch.
                        throw new Exception("下载文件异常：" + UriString + "。");
                    }
                }
                else
                {
                    throw new Exception("无效的图片链接：" + UriString + "。");
                }
            }
            catch (Exception e)
            {
                Status = ImageStatus.Failed;
                ErrorMsg = e.Message;
            }
            finally
            {
                // The callback runs whether the steps succeed or fail, so a caller waiting on it
                // is always told.
                OnCallback();
            }
        }


        private void OnCallback()
        {
            if (_callback != null)
            {
                _callback.Invoke(this);
            }
        }
        /// <summary>
        /// An existing cached file counts as downloaded. A file URI is copied, and its absence
        /// throws. Anything else is fetched by ImageLoader.DownloadFile and moved into the cache
        /// path.
        /// </summary>
        private bool TryDownloadFile(Uri uri)
        {
            if (File.Exists(ImageFile))
            {
                return true;
            }
            if (uri.IsFile)
            {
                if (File.Exists(uri.LocalPath))
                {
                    File.Copy(uri.LocalPath, ImageFile);
                    return true;
                }
                throw new FileNotFoundException("未找到文件", uri.LocalPath);
            }
            else
            {
                File.Move(ImageLoader.DownloadFile(uri), ImageFile);
                return true;
            }
        }

        /// <summary>
        /// Format and error text are copied in every case, but size and thumbnail only on success.
        /// A related item's thumbnail is generated only when it asks for a different thumbnail
        /// value. A throw marks just that item Failed, and each item's callback still fires.
        /// </summary>
        public void OnRelatedItemsCallback()
        {
            foreach (var item in RelatedItems)
            {
                try
                {
                    item.Format = Format;
                    if (Status == ImageStatus.Completed)
                    {
                        item.ImageSize = ImageSize;
                        if (item.ThumbnailValue != ThumbnailValue)
                        {
                            item.Thumbnail();
                        }
                    }
                    item.ErrorMsg = ErrorMsg;
                    item.Status = Status;
                }
                catch (Exception e)
                {
                    item.ErrorMsg = e.Message;
                    item.Status = ImageStatus.Failed;
                }
                finally
                {
                    item.OnCallback();
                }
            }
        }
        /// <summary>
        /// 生成文件缩略图
        /// </summary>
        private void Thumbnail()
        {
            //保存缩略图
            if (!File.Exists(ThumbnailImage))
            {
                // Skipped when the thumbnail file already exists. If no shrinking is needed, the
                // original is copied instead of re-encoded.
                var size = GetThumbnailImgSize(ImageSize);
                if (size != ImageSize)
                {
                    //创建缩略图
                    using (var imageIn = ImageLoader.CreateImage(ImageFile, Format))
                    {
                        using (var bmp = new System.Drawing.Bitmap(size.Width, size.Height))
                        {
                            using (var g = System.Drawing.Graphics.FromImage(bmp))
                            {
                                // SourceCopy writes pixels without blending them onto the blank
                                // bitmap, and bicubic interpolation is used for the downscale.
                                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                                g.DrawImage(imageIn, 0, 0, size.Width, size.Height);                            //指定位置并按指定大小绘制原图片
                                // CreateNew throws if the file exists, which the File.Exists check
                                // above rules out. PNG sources stay PNG, keeping alpha; every
                                // other format, BMP and GIF included, is written as JPEG.
                                using (var fr = new FileStream(ThumbnailImage, FileMode.CreateNew))
                                {
                                    if (Format == ImageFormat.PNG)
                                    {
                                        bmp.Save(fr, System.Drawing.Imaging.ImageFormat.Png);
                                    }
                                    else
                                    {
                                        bmp.Save(fr, System.Drawing.Imaging.ImageFormat.Jpeg);
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    File.Copy(ImageFile, ThumbnailImage);
                }
            }
        }

        /// <summary>
        /// 获取图片大小
        /// </summary>
        /// <returns></returns>
        private Size GetIamgeSize()
        {

            // The size is cached as JSON beside the image. An unreadable file is deleted, and an
            // empty size falls through to measuring again. Either way the fresh size is written
            // back.
            if (File.Exists(ConfigFile))
            {
                try
                {
                    var size = JsonConvert.DeserializeObject<Size>(File.ReadAllText(ConfigFile, Encoding.UTF8));
                    if (!size.IsEmpty)
                    {
                        return size;
                    }
                }
                catch
                {
                    FileExt.Delete(ConfigFile, 3);
                }
            }
            var imgSize = ImageLoader.GetIamgeSize(ImageFile);
            File.WriteAllText(ConfigFile, JsonConvert.SerializeObject(imgSize));
            return imgSize;
        }
        /// <summary>
        /// 获取缩略图大小
        /// </summary>
        /// <param name="imageSize"></param>
        /// <returns></returns>
        private Size GetThumbnailImgSize(Size imageSize)
        {
            // Scales by the larger ratio so both sides fit within ThumbnailValue, keeping the
            // aspect ratio. For example, 1600x900 with 400 gives rate max(4, 2.25) = 4, hence
            // 400x225. The casts truncate. Images already within bounds keep their size, which
            // makes Thumbnail copy the file.
            int width, height;
            if (imageSize.Width > ThumbnailValue || imageSize.Height > ThumbnailValue)
            {
                var rate = Math.Max(imageSize.Width * 1.0 / ThumbnailValue, imageSize.Height * 1.0 / ThumbnailValue);
                width = (int)(imageSize.Width / rate);
                height = (int)(imageSize.Height / rate);
            }
            else
            {
                width = imageSize.Width;
                height = imageSize.Height;
            }
            return new Size(width, height);
        }
        /// <summary>
        /// All three must match, so a retry with a higher ExecTimes counts as a new request.
        /// </summary>
        public bool IsMatch(string uriSource, int thumbnailValue, int execTimes)
        {
            return ThumbnailValue == thumbnailValue && UriString == uriSource && ExecTimes == execTimes;
        }
    }
}
